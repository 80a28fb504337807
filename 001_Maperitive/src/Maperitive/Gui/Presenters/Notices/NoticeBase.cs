/*
 * Base for top notices over a view of type TView. It owns the view, shows it under a notice key,
 * and disposes it along with itself. Subclasses call SubscribeToCloseButtonClickedEvent in Show so
 * that the close button hides the notice.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Deska.Mvp;
using Maperitive.Gui.Views.Notices;

namespace Maperitive.Gui.Presenters.Notices
{
    [SuppressMessage("Microsoft.Design", "CA1063:ImplementIDisposableCorrectly")]
    public abstract class NoticeBase<TView> : INotice
        where TView : ITopNoticeView
    {
        private readonly TView view;
        private bool disposed;

        protected NoticeBase(TView view)
        {
            this.view = view;
        }

        protected TView View
        {
            get { return this.view; }
        }

        /// <summary>
        /// The default shows the notice under "Notice" without wiring the close button, so nothing
        /// here hides it again.
        /// </summary>
        public virtual void Show()
        {
            this.View.ShowNotice("Notice");
        }

        protected void SubscribeToCloseButtonClickedEvent()
        {
            // Each call adds another handler to the view's event; the handler only hides the
            // notice.
            this.View.CloseButtonClicked += this.OnCloseButtonClicked;
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // The view is disposed only through an explicit Dispose and only the first time; later
            // calls do nothing.
            if (!this.disposed)
            {
                if (disposing)
                {
                    this.View.Dispose();
                }

                this.disposed = true;
            }
        }

        private void OnCloseButtonClicked(object sender, EventArgs e)
        {
            this.View.HideNotice();
        }
    }
}
