// Stand-in for the missing Brejc.Common library: what a running task reports to and asks of its runner.
using System;
using System.Globalization;

namespace Brejc.Common.Tasks
{
    /// <summary>
    /// Message levels. Two name sets share values: Silent = None, Minimal = Info = Normal, Verbose = HighlightedInfo,
    /// Failure = Error. A console shows Minimal unless silent and everything from Verbose up.
    /// </summary>
    public enum TaskReportVerbosityLevel
    {
        None = 0,
        Silent = None,
        Detailed = 1,
        Minimal = 2,
        Info = Minimal,
        Normal = Minimal,
        Verbose = 3,
        HighlightedInfo = Verbose,
        Output = 4,
        Error = 5,
        Failure = Error,
    }

    public interface ITaskExecutionContext
    {
        int CallDepth { get; set; }

        bool IsInteractive { get; }

        bool ShouldAbort { get; }

        bool SilentMode { get; set; }

        bool ForceSynchronousExecution { get; set; }

        ITaskExecutionContext CreateParallelTaskExecutionContext();

        ITaskExecutor GetAsynchronousTaskExecutor();

        ITaskExecutor GetAsynchronousTaskExecutor(bool inInteractiveMode);

        void ReportActivity(TaskReportVerbosityLevel verbosity, string activityMessage);

        void ReportProgress(int progress);

        /// <summary>Waits for the duration; returns true if the task was told to abort meanwhile.</summary>
        bool Wait(TimeSpan duration);

        void IncreaseCallDepth();

        void DecreaseCallDepth();
    }

    public static class TaskExecutionContextExtensions
    {
        public static void Write(this ITaskExecutionContext context, string message)
        {
            context.ReportActivity(TaskReportVerbosityLevel.Normal, message);
        }

        public static void Write(this ITaskExecutionContext context, string format, params object[] args)
        {
            context.ReportActivity(TaskReportVerbosityLevel.Normal, Format(format, args));
        }

        public static void LogError(this ITaskExecutionContext context, string message)
        {
            context.ReportActivity(TaskReportVerbosityLevel.Error, message);
        }

        public static void LogError(this ITaskExecutionContext context, string format, params object[] args)
        {
            context.ReportActivity(TaskReportVerbosityLevel.Error, Format(format, args));
        }

        /// <summary>Warnings are shown like highlighted messages.</summary>
        public static void LogWarn(this ITaskExecutionContext context, string format, params object[] args)
        {
            context.ReportActivity(TaskReportVerbosityLevel.HighlightedInfo, Format(format, args));
        }

        private static string Format(string format, object[] args)
        {
            return args == null || args.Length == 0 ? format : string.Format(CultureInfo.InvariantCulture, format, args);
        }
    }

    /// <summary>A context that reports nowhere and runs asynchronous tasks inline.</summary>
    public class NullTaskExecutionContext : ITaskExecutionContext, ITaskExecutor
    {
        public int CallDepth { get; set; }

        public bool IsInteractive
        {
            get { return false; }
        }

        public bool ShouldAbort
        {
            get { return false; }
        }

        public bool SilentMode { get; set; }

        public bool ForceSynchronousExecution { get; set; }

        public ITaskExecutionContext CreateParallelTaskExecutionContext()
        {
            return this;
        }

        public ITaskExecutor GetAsynchronousTaskExecutor()
        {
            return this;
        }

        public ITaskExecutor GetAsynchronousTaskExecutor(bool inInteractiveMode)
        {
            return this;
        }

        public void BeginTask(ITask task)
        {
            try
            {
                task.ExecuteTask(this);
            }
            catch
            {
                task.AfterFailure(this);
                throw;
            }

            task.AfterSuccess(this, true);
        }

        public void ReportActivity(TaskReportVerbosityLevel verbosity, string activityMessage)
        {
        }

        public void ReportProgress(int progress)
        {
        }

        public bool Wait(TimeSpan duration)
        {
            return false;
        }

        public void IncreaseCallDepth()
        {
            this.CallDepth++;
        }

        public void DecreaseCallDepth()
        {
            this.CallDepth--;
        }
    }
}
