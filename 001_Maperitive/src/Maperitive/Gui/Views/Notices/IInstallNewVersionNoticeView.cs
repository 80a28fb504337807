using System;

namespace Maperitive.Gui.Views.Notices
{
    /// <summary>
    /// An interface that defines methods that an install version notice class must implement.
    /// </summary>
    public interface IInstallNewVersionNoticeView : ITopNoticeView, IDisposable
    {
        /// <summary>
        /// Occurs when the install button is clicked.
        /// </summary>
        event EventHandler InstallButtonClicked;
    }
}
