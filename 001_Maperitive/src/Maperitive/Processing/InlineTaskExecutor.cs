/*
 * Runs a task synchronously on the calling thread against a fixed execution context, calling the
 * task's success or failure hook before returning.
 */
using System;
using Brejc.Common.Tasks;

namespace Maperitive.Processing
{
    public class InlineTaskExecutor : ITaskExecutor, IDisposable
    {
        private bool disposed;
        private readonly ITaskExecutionContext taskExecutionContext;

        public InlineTaskExecutor(ITaskExecutionContext taskExecutionContext)
        {
            this.taskExecutionContext = taskExecutionContext;
        }

        /// <summary>
        /// AfterSuccess sits inside the try, so an exception thrown by it also triggers
        /// AfterFailure. The bare throw rethrows the original exception with its stack trace
        /// intact.
        /// </summary>
        public void BeginTask(ITask task)
        {
            try
            {
                task.ExecuteTask(this.taskExecutionContext);
                task.AfterSuccess(this.taskExecutionContext, false);
            }
            catch (Exception)
            {
                task.AfterFailure(this.taskExecutionContext);
                throw;
            }
        }

        public void TellTaskToStop()
        {
            throw new NotSupportedException();
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Only records that disposal happened. Nothing else is released, including the context.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!this.disposed)
            {
                this.disposed = true;
            }
        }
    }
}
