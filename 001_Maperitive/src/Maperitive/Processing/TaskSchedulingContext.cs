/*
 * Holds the current processing phase and raises ContextChanged on every assignment. The
 * TaskScheduler subscribes to this event to check its schedules.
 */
using System;
using log4net;

namespace Maperitive.Processing
{
    public class TaskSchedulingContext : ITaskSchedulingContext
    {
        private string phase;

        public event EventHandler ContextChanged;

        public string Phase
        {
            get
            {
                return this.phase;
            }
            set
            {
                if (log.IsDebugEnabled)
                {
                    log.DebugFormat("New phase: {0}", value);
                }

                // The event fires even when the new value equals the old one, so each assignment
                // triggers a fresh schedule check.
                this.phase = value;
                if (ContextChanged != null)
                {
                    this.ContextChanged(this, EventArgs.Empty);
                }
            }
        }

        private readonly static ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
    }
}
