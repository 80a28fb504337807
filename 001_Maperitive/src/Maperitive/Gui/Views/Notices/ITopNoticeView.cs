using System;
using Deska;

namespace Maperitive.Gui.Views.Notices
{
    /// <summary>
    /// An interface that defines the methods that a notification wiew class must implement.
    /// </summary>
    public interface ITopNoticeView : IBuildableView, IDisposable
    {
        /// <summary>
        /// Occurs when the close button is clicked.
        /// </summary>
        event EventHandler CloseButtonClicked;
        /// <summary>
        /// Hides the notice.
        /// </summary>
        void HideNotice();
        /// <summary>
        /// Shows the notice.
        /// </summary>
        void ShowNotice(string noticeId);

        /// <summary>
        /// Sets the message going to be displayed.
        /// </summary>
        /// <param name="format">The format.</param>
        /// <param name="args">The arguments.</param>
        void SetMessage(string format, params object[] args);
    }
}
