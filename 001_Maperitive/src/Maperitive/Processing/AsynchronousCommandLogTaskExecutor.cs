// Runs a task away from the user interface thread and writes its reports to the command log.
using System;
using System.Threading;
using Brejc.Common.Events;
using Brejc.Common.Tasks;
using Deska.EventHandling;
using log4net;

namespace Maperitive.Processing
{
    /// <summary>
    /// The settable CallDepth lets the context that creates this executor hand over its own
    /// indentation, as SynchronousCommandLogTaskExecutionContext does.
    /// </summary>
    public interface IAsynchronousCommandLogTaskExecutor : ITaskExecutor
    {
        int CallDepth { get; set; }

        void TellTaskToStop();
    }

    /// <summary>
    /// On a thread with a user interface (one that has a synchronization context) the task runs on a worker thread,
    /// so the window stays responsive. Elsewhere (the console, or a task that starts another task) it runs on
    /// the calling thread, so the caller continues only after the task has finished.
    /// While a worker thread runs a task, the GUI is told with ApplicationMenuOpened/Closed (task running mode).
    /// </summary>
    public class AsynchronousCommandLogTaskExecutor : IAsynchronousCommandLogTaskExecutor, ITaskExecutionContext
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(AsynchronousCommandLogTaskExecutor));
        private readonly ICommandLog commandLog;
        private readonly IDispatchingTaskExecutionContext dispatchingTaskExecutionContext;
        private readonly IEventAggregator eventAggregator;
        /// <summary>
        /// This is the indentation passed to the command log with each report. DecreaseCallDepth
        /// never takes it below zero.
        /// </summary>
        private int callDepth;
        /// <summary>
        /// TellTaskToStop writes this on the GUI thread and the worker thread reads it; volatile
        /// makes each read see the latest write without a lock.
        /// </summary>
        private volatile bool shouldAbort;

        public AsynchronousCommandLogTaskExecutor(ICommandLog commandLog, IDispatchingTaskExecutionContext dispatchingTaskExecutionContext, IEventAggregator eventAggregator)
        {
            this.commandLog = commandLog;
            this.dispatchingTaskExecutionContext = dispatchingTaskExecutionContext;
            this.eventAggregator = eventAggregator;
        }

        public int CallDepth
        {
            get { return this.callDepth; }
            set { this.callDepth = value; }
        }

        public bool IsInteractive
        {
            // A task run here always sees a non-interactive context, whichever thread started it.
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
            // Current is read on the caller's thread because the new worker thread has none of its
            // own; this captured context is the route by which the closing message gets back to
            // the GUI thread.
            SynchronizationContext guiContext = SynchronizationContext.Current;
            if (guiContext == null)
            {
                this.RunTask(task, true);
                return;
            }

            // The flag is reset before each worker run, so a stop request left over from the
            // previous task does not abort the new one.
            this.shouldAbort = false;
            // This is paired with ApplicationMenuClosed, which is posted in RunOnWorkerThread's
            // finally block, so every Opened sent here is followed by a Closed.
            this.eventAggregator.SendMessage(new GenericGuiEvent(GenericGuiEventType.ApplicationMenuOpened));
            Thread thread = new Thread(() => this.RunOnWorkerThread(task, guiContext));
            // A background thread does not keep the process alive once the application's
            // foreground threads end.
            thread.IsBackground = true;
            thread.Name = "Task: " + task.Title;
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

        /// <summary>
        /// Returning this means a task started from inside a worker-thread task calls BeginTask on
        /// that worker thread, where SynchronizationContext.Current is null, so it runs inline and
        /// the caller waits for it.
        /// </summary>
        public ITaskExecutor GetAsynchronousTaskExecutor()
        {
            return this;
        }

        public ITaskExecutor GetAsynchronousTaskExecutor(bool inInteractiveMode)
        {
            return this;
        }

        public void ReportActivity(TaskReportVerbosityLevel verbosity, string activityMessage)
        {
            // Silent mode keeps only Error and Failure reports: an Info message is dropped, a
            // Failure is still written.
            if (!this.SilentMode || CommandLogLevels.IsError(verbosity))
            {
                this.commandLog.Write(this.callDepth, verbosity, activityMessage);
            }
        }

        public void ReportProgress(int progress)
        {
        }

        /// <summary>
        /// Polls every 50 ms so that a stop request ends the wait early. Example: with a 1 s wait
        /// and a stop after 120 ms, the check after the third sleep, at about 150 ms, sees it and
        /// returns true.
        /// </summary>
        public bool Wait(TimeSpan duration)
        {
            DateTime until = DateTime.UtcNow + duration;
            while (!this.shouldAbort && DateTime.UtcNow < until)
            {
                Thread.Sleep(50);
            }

            return this.shouldAbort;
        }

        public void IncreaseCallDepth()
        {
            this.callDepth++;
        }

        public void DecreaseCallDepth()
        {
            if (this.callDepth > 0)
            {
                this.callDepth--;
            }
        }

        private void RunOnWorkerThread(ITask task, SynchronizationContext guiContext)
        {
            // Registered before the task runs, so calls made through the dispatching context on
            // this thread reach this executor; the finally block removes it again.
            this.dispatchingTaskExecutionContext.RegisterContextForThisThread(this);
            try
            {
                this.RunTask(task, false);
            }
            catch (Exception ex)
            {
                // a failure inside AfterFailure/AfterSuccess must not end the program
                log.Error(ex);
            }
            finally
            {
                this.dispatchingTaskExecutionContext.RemoveContextForThisThread();
                // Posted to the captured context so the message handlers run on the GUI thread.
                // Because it sits in finally, the GUI leaves task mode even after a failure.
                guiContext.Post(s => this.eventAggregator.SendMessage(new GenericGuiEvent(GenericGuiEventType.ApplicationMenuClosed)), null);
            }
        }

        private void RunTask(ITask task, bool rethrow)
        {
            try
            {
                task.ExecuteTask(this);
            }
            catch (Exception ex)
            {
                // On the worker path the exception is logged and its message, if it is not empty,
                // is written as an Error before AfterFailure runs. On the inline path only
                // AfterFailure runs, and throw; rethrows with the stack trace intact.
                if (!rethrow)
                {
                    log.Error(ex);
                    if (!string.IsNullOrEmpty(ex.Message))
                    {
                        this.ReportActivity(TaskReportVerbosityLevel.Error, ex.Message);
                    }
                }

                task.AfterFailure(this);
                if (rethrow)
                {
                    throw;
                }

                return;
            }

            // A task that returns normally after a stop request counts as aborted and gets
            // AfterAbortion instead of AfterSuccess.
            if (this.shouldAbort)
            {
                task.AfterAbortion(this);
            }
            else
            {
                task.AfterSuccess(this, false);
            }
        }
    }
}
