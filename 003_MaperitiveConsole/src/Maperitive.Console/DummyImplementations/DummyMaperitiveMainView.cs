// The console has no main window: a main view that does nothing.
using System;
using System.Collections.Generic;
using Brejc.Common.Events;
using Deska.EventHandling;
using Maperitive.Gui.Views;

namespace Maperitive.Console.DummyImplementations
{
    /// <summary>
    /// The event accessors drop their handlers, so subscribers never hear of Shown, BeforeClosed,
    /// key presses or file drops.
    /// </summary>
    public class DummyMaperitiveMainView : IMaperitiveMainView
    {
        public event EventHandler Shown
        {
            add { }
            remove { }
        }

        public event EventHandler BeforeClosed
        {
            add { }
            remove { }
        }

        public event EventHandler<KeyPressedEventArgs> KeyPressed
        {
            add { }
            remove { }
        }

        public event EventHandler<EventArgs<IList<string>>> FilesDragAndDrop
        {
            add { }
            remove { }
        }

        public void ToggleFullScreenMode(bool fullScreen)
        {
        }

        /// <summary>
        /// Does nothing. When this view is the one AppUpdateLauncher was given, its final
        /// ExitApplication call returns without closing anything.
        /// </summary>
        public void ExitApplication()
        {
        }

        public void Dispose()
        {
        }
    }
}
