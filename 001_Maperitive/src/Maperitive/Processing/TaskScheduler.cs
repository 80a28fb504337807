/*
 * Starts registered tasks whenever the scheduling context reports a change and a task's schedule
 * says it is pending. Each task is paired with one schedule. On every ContextChanged event all
 * pairs are checked under a lock, and each pending task gets a fresh executor from the factory in
 * headless mode and is started at once.
 */
using System;
using System.Collections.Generic;
using Brejc.Common.Tasks;
using log4net;

namespace Maperitive.Processing
{
    public class TaskScheduler : ITaskScheduler
    {
        private readonly ITaskSchedulingContext schedulingContext;
        private readonly ITaskSensitiveExecutorFactory taskExecutorFactory;
        private Dictionary<ITask, ITaskSchedule> tasks = new Dictionary<ITask, ITaskSchedule>();

        public TaskScheduler(ITaskSchedulingContext context, ITaskSensitiveExecutorFactory taskExecutorFactory)
        {
            this.schedulingContext = context;
            this.taskExecutorFactory = taskExecutorFactory;
            // The handler reads the dictionary on each event, so tasks registered after
            // construction are still covered.
            context.ContextChanged += OnContextChanged;
        }

        public void RegisterTask(ITask task, ITaskSchedule schedule)
        {
            lock (this.tasks)
            {
                // Dictionary.Add throws ArgumentException if the same task instance is registered
                // twice.
                this.tasks.Add(task, schedule);
            }
        }

        private void OnContextChanged(object sender, EventArgs e)
        {
            // The lock is held while pending tasks are started. A RegisterTask call from another
            // thread therefore waits until every BeginTask call in this pass has returned.
            lock (this.tasks)
            {
                foreach (var taskGroup in this.tasks)
                {
                    if (taskGroup.Value.IsPending(this.schedulingContext))
                    {
                        var scheduledTask = taskGroup.Key;
                        if (log.IsDebugEnabled)
                        {
                            log.DebugFormat("Task {0} is pending on schedule {1}", scheduledTask.Title, taskGroup.Value.GetType().Name);
                        }

                        // In headless mode the factory throws InvalidOperationException for a
                        // non-background task that needs user input. That exception escapes this
                        // handler to whoever changed the context, and the remaining tasks in the
                        // loop are not started.
                        bool headlessMode = true;
                        ITaskExecutor executor = this.taskExecutorFactory.CreateExecutorForTask(scheduledTask, headlessMode);
                        executor.BeginTask(scheduledTask);
                    }
                }
            }
        }

        private readonly static ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

    }
}
