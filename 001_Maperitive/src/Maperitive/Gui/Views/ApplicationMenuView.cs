/*
 * Exposes the desktop's application menu strip to its presenter and listens for generic GUI
 * events, disabling that strip while the application menu is open and enabling it again once it
 * closes. Disposal only marks the instance as disposed.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Brejc.Common.Events;
using Deska.EventHandling;
using Deska.Mvp;
using Deska.Texo;
using Maperitive.Gui.Services;

namespace Maperitive.Gui.Views
{
    public class ApplicationMenuView : IApplicationMenuView, IListener<GenericGuiEvent>
    {
        private readonly IMaperitiveDesktop desktop;
        private bool disposed;

        public ApplicationMenuView(IMaperitiveDesktop desktop)
        {
            this.desktop = desktop;
        }

        public ITexoMenuStrip MenuStrip
        {
            get
            {
                return this.desktop.ApplicationMenu;
            }
        }

        /// <summary>
        /// Event types other than menu opened and menu closed fall through the switch and are
        /// ignored.
        /// </summary>
        public void HandleEvent(GenericGuiEvent message)
        {
            switch (message.EventType)
            {
                case GenericGuiEventType.ApplicationMenuOpened:
                    this.desktop.ApplicationMenu.IsEnabled = false;
                    break;
                case GenericGuiEventType.ApplicationMenuClosed:
                    this.desktop.ApplicationMenu.IsEnabled = true;
                    break;
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Holds no resources, so repeated calls do nothing beyond setting the flag once.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!this.disposed)
            {
                this.disposed = true;
            }
        }
    }
}
