/*
 * Picks an executor for a task from the task's type and from whether the run is headless.
 */
using Brejc.Common.Misc;
using Brejc.Common.Tasks;
using Maperitive.Gui.Presenters;

namespace Maperitive.Processing
{
    public class TaskSensitiveExecutorFactory : ITaskSensitiveExecutorFactory
    {
        private readonly ITaskExecutorFactory innerFactory;

        public TaskSensitiveExecutorFactory(ITaskExecutorFactory innerFactory)
        {
            this.innerFactory = innerFactory;
        }

        public ITaskExecutor CreateExecutorForTask(ITask forTask, bool headlessMode)
        {
            // Background tasks are matched first, so RequiresUserInput is never called for them
            // here and the headless flag has no effect on them.
            if (forTask.TaskType == TaskType.Background)
            {
                return this.innerFactory.GetBackgroundTaskExecutor<BackgroundTaskExecutor>();
            }
            else
            {
                // In headless mode a task that needs user input is refused with
                // InvalidOperationException, and any other task goes to the asynchronous
                // command-log executor. Outside headless mode every non-background task gets a
                // TaskExecutionPresenter.
                if (headlessMode)
                {
                    if (forTask.RequiresUserInput())
                    {
                        throw new System.InvalidOperationException("This task cannot be run in the headless mode");
                    }
                    else
                    {
                        return this.innerFactory.GetAsynchronousCommandLogTaskExecutor();
                    }
                }
                return this.innerFactory.GetTaskExecutionPresenter<TaskExecutionPresenter>();
            }
        }
    }
}
