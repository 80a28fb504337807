/*
 * Routes every task-execution-context call to the context that the calling thread has registered,
 * so one shared object can stand in for a different context on each thread. Contexts live in a
 * dictionary keyed by managed thread ID, and every access locks that dictionary. A thread
 * registers its context before running work and removes it afterwards. Until a thread registers,
 * or after it removes its entry, every property and method falls through to a
 * NullTaskExecutionContext instance.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Threading;
using Brejc.Common.Tasks;
using log4net;

namespace Maperitive.Processing
{
    public class DispatchingTaskExecutionContext : IDispatchingTaskExecutionContext
    {
        private readonly static ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Keyed by Thread.ManagedThreadId. Each read and write takes a lock on this map itself,
        /// because registrations and lookups arrive on different threads.
        /// </summary>
        private Dictionary<int, ITaskExecutionContext> contextsByThreads = new Dictionary<int, ITaskExecutionContext>();
        /// <summary>
        /// Shared fallback that Current returns for any thread with no entry. One instance serves
        /// all such threads.
        /// </summary>
        private NullTaskExecutionContext nullTaskExecutionContext = new NullTaskExecutionContext();

        public int CallDepth
        {
            get
            {
                return this.Current.CallDepth;
            }
            set
            {
                this.Current.CallDepth = value;
            }
        }

        public bool IsInteractive
        {
            get
            {
                return this.Current.IsInteractive;
            }
        }

        public bool ShouldAbort
        {
            get
            {
                return this.Current.ShouldAbort;
            }
        }

        public bool SilentMode
        {
            get
            {
                return this.Current.SilentMode;
            }
            set
            {
                this.Current.SilentMode = value;
            }
        }

        public bool ForceSynchronousExecution 
        { 
            get
            {
                return this.Current.ForceSynchronousExecution;
            }
            set
            {
                this.Current.ForceSynchronousExecution = value;
            }
        }

        /// <summary>
        /// Passing null deletes the calling thread's entry, just as RemoveContextForThisThread
        /// does. A non-null context replaces any entry the thread already had, so registering twice
        /// keeps only the last context.
        /// </summary>
        public void RegisterContextForThisThread(ITaskExecutionContext context)
        {
            if (log.IsDebugEnabled)
            {
                log.DebugFormat(CultureInfo.InvariantCulture, "Registering context ({0}).", context == null ? null : context.GetType());
            }
            lock (this.contextsByThreads)
            {
                if (context != null)
                {
                    this.contextsByThreads[this.CurrentThreadId] = context;
                }
                else
                {
                    this.contextsByThreads.Remove(this.CurrentThreadId);
                }
            }
        }

        /// <summary>
        /// Removing when the thread has no entry does nothing, because Dictionary.Remove then just
        /// returns false.
        /// </summary>
        public void RemoveContextForThisThread()
        {
            if (log.IsDebugEnabled)
            {
                log.Debug("Removing context for thread.");
            }

            lock (this.contextsByThreads)
            {
                this.contextsByThreads.Remove(this.CurrentThreadId);
            }
        }

        /// <summary>
        /// Returns the calling thread's context, or the fallback, rather than building a new one.
        /// Callers therefore share its state, such as the call depth.
        /// </summary>
        public ITaskExecutionContext CreateParallelTaskExecutionContext()
        {
            return this.Current;
        }

        public ITaskExecutor GetAsynchronousTaskExecutor()
        {
            return this.Current.GetAsynchronousTaskExecutor();
        }

        public ITaskExecutor GetAsynchronousTaskExecutor(bool inInteractiveMode)
        {
            return this.Current.GetAsynchronousTaskExecutor(inInteractiveMode);
        }

        public void ReportActivity(TaskReportVerbosityLevel verbosity, string activityMessage)
        {
            this.Current.ReportActivity(verbosity, activityMessage);
        }

        public void ReportProgress(int progress)
        {
            this.Current.ReportProgress(progress);
        }

        public bool Wait(TimeSpan duration)
        {
            return this.Current.Wait(duration);
        }

        public void IncreaseCallDepth()
        {
            this.Current.IncreaseCallDepth();
        }

        public void DecreaseCallDepth()
        {
            this.Current.DecreaseCallDepth();
        }

        /// <summary>
        /// Looks up the calling thread's entry under the lock and returns the fallback if there is
        /// none. The thread ID is read before locking because it depends only on the calling
        /// thread.
        /// </summary>
        private ITaskExecutionContext Current
        {
            get
            {
                int currentThread = this.CurrentThreadId;
                lock (this.contextsByThreads)
                {
                    if (this.contextsByThreads.ContainsKey(currentThread))
                    {
                        return this.contextsByThreads[currentThread];
                    }
                }

                return this.nullTaskExecutionContext;
            }
        }

        /// <summary>
        /// Reads the ID of whichever thread is running the call, so the same instance yields a
        /// different key on each thread.
        /// </summary>
        [SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic")]
        private int CurrentThreadId
        {
            get
            {
                return Thread.CurrentThread.ManagedThreadId;
            }
        }
    }
}
