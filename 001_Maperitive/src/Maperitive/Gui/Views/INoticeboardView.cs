using Deska.Mvp;
using Maperitive.Gui.Views.Notices;

namespace Maperitive.Gui.Views
{
    /// <summary>
    /// An interface that defines the methods that a notice board must implement.
    /// </summary>
    public interface INoticeboardView : IView
    {
        /// <summary>
        /// Adds the notice view.
        /// </summary>
        /// <param name="view">The notice view.</param>
        void AddNoticeView(ITopNoticeView view);

        /// <summary>
        /// Hides the notice board.
        /// </summary>
        void HideNoticeboard();

        /// <summary>
        /// Shows the notice board.
        /// </summary>
        void ShowNoticeboard();

        /// <summary>
        /// Removes the notice view.
        /// </summary>
        /// <param name="view">The notice view.</param>
        void RemoveNoticeView(ITopNoticeView view);
    }
}
