using System;

namespace Maperitive.Gui.Views.Notices
{
    /// <summary>
    /// An interface that defines the methods that a new version notice class must implement.
    /// </summary>
    public interface INewAppVersionNoticeView : ITopNoticeView, IDisposable
    {
        /// <summary>
        /// Occurs when the download button is clicked.
        /// </summary>
        event EventHandler DownloadButtonClicked;
    }
}
