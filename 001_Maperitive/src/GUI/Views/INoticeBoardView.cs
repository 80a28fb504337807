using Maperitive.Gui.Views.Notices;

namespace Maperitive.Gui.Views
{
    /// <summary>
    /// An interface that defines the methods that a notice board must implement.
    /// </summary>
    public interface INoticeBoardView
    {
        /// <summary>
        /// Adds the notice view.
        /// </summary>
        /// <param name="view">The notice view.</param>
        void AddNoticeView(INoticeView view);

        /// <summary>
        /// Hides the notice board.
        /// </summary>
        void HideNoticeBoard();

        /// <summary>
        /// Shows the notice board.
        /// </summary>
        void ShowNoticeBoard();

        /// <summary>
        /// Removes the notice view.
        /// </summary>
        /// <param name="view">The notice view.</param>
        void RemoveNoticeView(INoticeView view);
    }
}
