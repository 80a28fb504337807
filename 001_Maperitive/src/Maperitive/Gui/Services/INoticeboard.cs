using Maperitive.Gui.Views.Notices;

namespace Maperitive.Gui.Services
{
    /// <summary>
    /// A service that manages the presentation of common notifications.
    /// </summary>
    public interface INoticeboard
    {
        /// <summary>
        /// Hides the notice view.
        /// </summary>
        /// <param name="noticeView">The notice view.</param>
        void HideNotice(ITopNoticeView noticeView);

        /// <summary>
        /// Shows the notice view.
        /// </summary>
        /// <param name="noticeView">The notice view.</param>
        void ShowNotice(ITopNoticeView noticeView);
    }
}
