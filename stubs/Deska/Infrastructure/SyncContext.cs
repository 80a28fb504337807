// Stand-in for the missing Deska framework: runs actions on the GUI thread when there is one, otherwise right away.
using System;
using System.Windows.Forms;

namespace Deska.Infrastructure
{
    public interface ISyncContext
    {
        void Post(Action action);

        void Run(Action action);

        T Run<T>(Func<T> func);
    }

    public class SyncContextWrapper : ISyncContext
    {
        private static readonly SyncContextWrapper noSync = new SyncContextWrapper(false);
        private readonly bool useGuiThread;

        public SyncContextWrapper()
            : this(true)
        {
        }

        private SyncContextWrapper(bool useGuiThread)
        {
            this.useGuiThread = useGuiThread;
        }

        public static SyncContextWrapper NoSync
        {
            get { return noSync; }
        }

        public void Post(Action action)
        {
            Control control = this.FindGuiControl();
            if (control != null)
            {
                control.BeginInvoke(action);
            }
            else
            {
                action();
            }
        }

        public void Run(Action action)
        {
            Control control = this.FindGuiControl();
            if (control != null)
            {
                control.Invoke(action);
            }
            else
            {
                action();
            }
        }

        public T Run<T>(Func<T> func)
        {
            Control control = this.FindGuiControl();
            if (control != null)
            {
                return (T)control.Invoke(func);
            }

            return func();
        }

        // The open form whose thread is not the calling one, if the program has a GUI.
        private Control FindGuiControl()
        {
            if (!this.useGuiThread || Application.OpenForms.Count == 0)
            {
                return null;
            }

            Form form = Application.OpenForms[0];
            if (!form.IsHandleCreated || !form.InvokeRequired)
            {
                return null;
            }

            return form;
        }
    }

    public class Latch
    {
        private bool isOpen;

        public bool IsOpen
        {
            get { return this.isOpen; }
        }

        // Runs the action in the sync context with the latch open, so that events it raises can be told apart.
        public void Post(ISyncContext syncContext, Action action)
        {
            syncContext.Post(() =>
            {
                this.isOpen = true;
                try
                {
                    action();
                }
                finally
                {
                    this.isOpen = false;
                }
            });
        }
    }
}
