// The views of the notices shown on the noticeboard above the map.
namespace Maperitive.Gui.Views.Notices
{
    /// <summary>
    /// These interfaces add no members and only give each notice kind its own type.
    /// </summary>
    public interface ICommonTopNoticeView : ITopNoticeView
    {
    }

    public interface IIntroNoticeView : ITopNoticeView
    {
    }

    public interface ICommonNoticeView : ITopNoticeView
    {
    }
}
