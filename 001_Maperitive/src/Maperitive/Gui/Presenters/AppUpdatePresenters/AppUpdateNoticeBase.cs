/*
 * Base for app-update notices. It holds the update view and a sync context that subclasses use to
 * post view calls, and leaves Show to each subclass.
 */
using System;
using Deska.Infrastructure;
using Maperitive.Gui.Views;

namespace Maperitive.Gui.Presenters.AppUpdatePresenters
{
    public abstract class AppUpdateNoticeBase : INotice
    {
        private readonly IAppUpdateView view;
        private bool disposed;
        private readonly ISyncContext syncContext;

        protected AppUpdateNoticeBase(IAppUpdateView view, ISyncContext syncContext)
        {
            this.view = view;
            this.syncContext = syncContext;
        }

        protected IAppUpdateView View
        {
            get { return this.view; }
        }

        public ISyncContext SyncContext
        {
            get { return this.syncContext; }
        }

        public abstract void Show();

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Only records that disposal happened; neither the view nor the sync context is disposed
        /// here, and repeated calls change nothing.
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
