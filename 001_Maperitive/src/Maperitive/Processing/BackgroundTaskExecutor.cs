// Runs a background task (update checks, clean-ups) on a worker thread, logging what it reports.
using System;
using System.Threading;
using Brejc.Common.Tasks;
using log4net;

namespace Maperitive.Processing
{
    /// <summary>
    /// Reports go only to log4net and no GUI event is sent. Each BeginTask starts a new thread, but
    /// all of them share this instance's abort flag and CallDepth.
    /// </summary>
    public class BackgroundTaskExecutor : ITaskExecutor, ITaskExecutionContext
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(BackgroundTaskExecutor));
        private volatile bool shouldAbort;

        public int CallDepth { get; set; }

        public bool IsInteractive
        {
            get { return false; }
        }

        public bool ShouldAbort
        {
            get { return this.shouldAbort; }
        }

        public bool SilentMode { get; set; }

        public bool ForceSynchronousExecution { get; set; }

        public void BeginTask(ITask task)
        {
            Thread thread = new Thread(() => this.Run(task));
            thread.IsBackground = true;
            // Below-normal priority means the scheduler prefers the user interface's
            // normal-priority threads over this one.
            thread.Priority = ThreadPriority.BelowNormal;
            thread.Start();
        }

        public void TellTaskToStop()
        {
            this.shouldAbort = true;
        }

        public ITaskExecutionContext CreateParallelTaskExecutionContext()
        {
            return this;
        }

        public ITaskExecutor GetAsynchronousTaskExecutor()
        {
            // Nested tasks get an InlineTaskExecutor over this context rather than this executor
            // and its BeginTask.
            return new InlineTaskExecutor(this);
        }

        public ITaskExecutor GetAsynchronousTaskExecutor(bool inInteractiveMode)
        {
            return new InlineTaskExecutor(this);
        }

        public void ReportActivity(TaskReportVerbosityLevel verbosity, string activityMessage)
        {
            // Every level, Error included, is logged at Info, with the level's name as prefix,
            // e.g. "Error: message".
            log.InfoFormat("{0}: {1}", verbosity, activityMessage);
        }

        public void ReportProgress(int progress)
        {
        }

        public bool Wait(TimeSpan duration)
        {
            // Unlike AsynchronousCommandLogTaskExecutor, the sleep is not cut short by
            // TellTaskToStop; the flag is checked only after the full duration.
            Thread.Sleep(duration);
            return this.shouldAbort;
        }

        public void IncreaseCallDepth()
        {
            this.CallDepth++;
        }

        public void DecreaseCallDepth()
        {
            // There is no floor at zero here, unlike in the other contexts.
            this.CallDepth--;
        }

        private void Run(ITask task)
        {
            try
            {
                // AfterSuccess and AfterAbortion are inside the try, so an exception from them
                // also leads to AfterFailure. Each failure is logged with the task's title and
                // does not leave the thread.
                task.ExecuteTask(this);
                if (this.shouldAbort)
                {
                    task.AfterAbortion(this);
                }
                else
                {
                    task.AfterSuccess(this, false);
                }
            }
            catch (Exception ex)
            {
                log.Error("Background task '" + task.Title + "' failed.", ex);
                task.AfterFailure(this);
            }
        }
    }
}
