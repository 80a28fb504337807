// A timer on the user interface thread, for the map display controller (e.g. to repaint after the mouse wheel stops).
using System;
using System.Windows.Forms;

namespace Maperitive.Gui.Presenters
{
    public interface IMapDisplayControllerTimer : IDisposable
    {
        event EventHandler Tick;

        TimeSpan Interval { get; set; }

        void Start();

        void Stop();
    }

    public class MapDisplayControllerTimer : IMapDisplayControllerTimer
    {
        /// <summary>
        /// A Windows Forms timer raises Tick through the message loop of the thread that created
        /// it.
        /// </summary>
        private readonly Timer timer = new Timer();

        public MapDisplayControllerTimer()
        {
            // Forwards each tick with this wrapper as the sender. Nothing happens when there are
            // no subscribers.
            this.timer.Tick += (s, e) =>
            {
                if (this.Tick != null)
                {
                    this.Tick(this, EventArgs.Empty);
                }
            };
        }

        public event EventHandler Tick;

        public TimeSpan Interval
        {
            get { return TimeSpan.FromMilliseconds(this.timer.Interval); }
            // Fractions of a millisecond are truncated, and the result is raised to at least 1
            // because the timer requires a positive interval: 0.4 ms becomes 1, and 250.7 ms
            // becomes 250.
            set { this.timer.Interval = Math.Max(1, (int)value.TotalMilliseconds); }
        }

        public void Start()
        {
            this.timer.Start();
        }

        public void Stop()
        {
            this.timer.Stop();
        }

        public void Dispose()
        {
            this.timer.Dispose();
        }
    }
}
