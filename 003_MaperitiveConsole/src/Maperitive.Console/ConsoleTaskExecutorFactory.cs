/*
 * Chooses an executor for a task in the console. Tasks that need user input are rejected, as are
 * calls that are not headless, and so are background tasks. Every other task gets the inner
 * factory's inline executor.
 */
using System;

using Brejc.Common.Tasks;

using Maperitive.Processing;

namespace Maperitive.Console
{
    public class ConsoleTaskExecutorFactory : ITaskSensitiveExecutorFactory
    {
        private readonly ITaskExecutorFactory innerFactory;

        public ConsoleTaskExecutorFactory(ITaskExecutorFactory innerFactory)
        {
            this.innerFactory = innerFactory;
        }

        #region ITaskSensitiveExecutorFactory

        public ITaskExecutor CreateExecutorForTask(ITask forTask, bool headlessMode)
        {
            // The shell always passes headlessMode as true, so in practice this branch fires only
            // for tasks that require user input.
            if (!headlessMode || forTask.RequiresUserInput())
            {
                throw new NotSupportedException("User-interactive tasks are not supported by the console.");
            }
            else if(forTask.TaskType == TaskType.Background)
            {
                throw new NotSupportedException("Background tasks are currently not supported by the console.");
            }
            else
            {
                // An inline executor runs the whole task, sequences included, on the caller's
                // thread.
                return innerFactory.GetInlineTaskExecutor<InlineTaskExecutor>();
            }
        }

        #endregion
   }
}
