/*
 * Supplies the task execution context for a non-interactive console run. It never asks to abort,
 * ignores progress and does not wait. Every executor it hands out is the inline executor from the
 * injected factory, so tasks run on the calling thread. It tracks a call depth that
 * ConsoleCommandLog uses for indentation, plus a silent-mode flag that filters Minimal messages.
 */
using System;

using Brejc.Common.Tasks;

using Maperitive.Processing;

namespace Maperitive.Console
{
    public class ConsoleTaskExecutionContext : ITaskExecutionContext
    {
        private readonly ITaskExecutorFactory taskExecutorFactory;
        private ICommandLog commandLog;
        private int callDepth = 0;
        private bool silentMode = false;

        public ConsoleTaskExecutionContext(ICommandLog commandLog, ITaskExecutorFactory taskExecutorFactory)
        {
            this.commandLog = commandLog;
            this.taskExecutorFactory = taskExecutorFactory;
        }

        #region ITaskExecutionContext Members

        public int CallDepth
        {
            get
            {
                return callDepth;
            }
            set
            {
                callDepth = value;
            }
        }

        public bool IsInteractive
        {
            get
            {
                return false;
            }
        }

        public bool ShouldAbort
        {
            get
            {
                return false;
            }
        }

        public bool SilentMode
        {
            get
            {
                return silentMode;
            }
            set
            {
                silentMode = value;
            }
        }

        public bool ForceSynchronousExecution
        {
            get; set;
        }

        /// <summary>
        /// Returns itself, so any "parallel" context shares this instance's call depth and silent
        /// mode.
        /// </summary>
        public ITaskExecutionContext CreateParallelTaskExecutionContext()
        {
            return this;
        }

        public ITaskExecutor GetAsynchronousTaskExecutor()
        {
            return GetAsynchronousTaskExecutor(this.IsInteractive);
        }

        /// <summary>
        /// The flag is ignored; the inline executor is returned in every case, so "asynchronous"
        /// tasks also run synchronously.
        /// </summary>
        public ITaskExecutor GetAsynchronousTaskExecutor(bool inInteractiveMode)
        {
            return taskExecutorFactory.GetInlineTaskExecutor<InlineTaskExecutor>();
        }

        public void ReportActivity(TaskReportVerbosityLevel verbosity, string activityMessage)
        {
            // Levels at or above Verbose in the enum order are always written. Minimal is written
            // only when silent mode is off. Any other level is dropped.
            if (verbosity >= TaskReportVerbosityLevel.Verbose || (verbosity == TaskReportVerbosityLevel.Minimal && !silentMode))
            {
                commandLog.Write(callDepth, verbosity, activityMessage);
            }
        }

        public void ReportProgress(int progress)
        {
        }

        /// <summary>
        /// Returns false at once without waiting for the given duration.
        /// </summary>
        public bool Wait(TimeSpan duration)
        {
            return false;
        }

        #endregion

        #region ICallDepthAware

        public void IncreaseCallDepth()
        {
            callDepth++;
        }

        public void DecreaseCallDepth()
        {
            // The decrement happens before the check, so an unbalanced call leaves callDepth at -1
            // when the exception is thrown.
            callDepth--;
            if (callDepth < 0)
            {
                throw new InvalidOperationException("callDepth < 0");
            }
        }

        #endregion
    }
}
