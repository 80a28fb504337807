// The context of single commands (typed at the prompt or run from Python): runs them on the calling thread, logs to the command log.
using System;
using System.Threading;
using Brejc.Common.Tasks;

namespace Maperitive.Processing
{
    /// <summary>
    /// CallDepth is shared by every nested command that runs through this context.
    /// </summary>
    public class SynchronousCommandLogTaskExecutionContext : ITaskExecutionContext
    {
        private readonly ICommandLog commandLog;
        private readonly ITaskExecutorFactory taskExecutorFactory;
        private int callDepth;

        public SynchronousCommandLogTaskExecutionContext(ICommandLog commandLog, ITaskExecutorFactory taskExecutorFactory)
        {
            this.commandLog = commandLog;
            this.taskExecutorFactory = taskExecutorFactory;
        }

        public int CallDepth
        {
            get { return this.callDepth; }
            set { this.callDepth = value; }
        }

        /// <summary>
        /// Commands typed at the prompt run on the user interface thread (the one with a synchronization context)
        /// and may ask the user; commands run by a script or from the console may not.
        /// </summary>
        public bool IsInteractive
        {
            get { return SynchronizationContext.Current != null; }
        }

        public bool ShouldAbort
        {
            // Commands run through this context are never aborted via ShouldAbort.
            get { return false; }
        }

        public bool SilentMode { get; set; }

        public bool ForceSynchronousExecution { get; set; }

        public ITaskExecutionContext CreateParallelTaskExecutionContext()
        {
            // Returning this instance means parallel work shares the same call depth, silent mode
            // and log.
            return this;
        }

        public ITaskExecutor GetAsynchronousTaskExecutor()
        {
            return this.GetAsynchronousTaskExecutor(this.IsInteractive);
        }

        public ITaskExecutor GetAsynchronousTaskExecutor(bool inInteractiveMode)
        {
            // A forced synchronous run uses an inline executor on this same context, so the call
            // depth carries over unchanged.
            if (this.ForceSynchronousExecution)
            {
                // The caller's argument plays no part in which executor is returned.
                return new InlineTaskExecutor(this);
            }

            IAsynchronousCommandLogTaskExecutor executor = this.taskExecutorFactory.GetAsynchronousCommandLogTaskExecutor();
            // Copying the depth makes the executor's log output sit at the same depth as this
            // command's output.
            executor.CallDepth = this.callDepth;
            return executor;
        }

        public void ReportActivity(TaskReportVerbosityLevel verbosity, string activityMessage)
        {
            // Silent mode suppresses everything except Error and Failure, which are always
            // written.
            if (!this.SilentMode || CommandLogLevels.IsError(verbosity))
            {
                this.commandLog.Write(this.callDepth, verbosity, activityMessage);
            }
        }

        /// <summary>
        /// Progress is deliberately discarded because the command log shows activity messages only.
        /// </summary>
        public void ReportProgress(int progress)
        {
        }

        public bool Wait(TimeSpan duration)
        {
            // This blocks for the whole duration and always returns false, so a wait is never cut
            // short.
            Thread.Sleep(duration);
            return false;
        }

        public void IncreaseCallDepth()
        {
            this.callDepth++;
        }

        public void DecreaseCallDepth()
        {
            // Depth is clamped at zero, so a surplus decrease is ignored instead of going
            // negative.
            if (this.callDepth > 0)
            {
                this.callDepth--;
            }
        }
    }

    internal static class CommandLogLevels
    {
        public static bool IsError(TaskReportVerbosityLevel level)
        {
            return level == TaskReportVerbosityLevel.Error || level == TaskReportVerbosityLevel.Failure;
        }
    }
}
