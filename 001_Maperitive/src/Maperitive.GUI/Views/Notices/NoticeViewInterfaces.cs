// The views of the notices shown on the noticeboard above the map.
using System;
using Deska;

namespace Maperitive.Gui.Views.Notices
{
    public interface ITopNoticeView : IBuildableView, IDisposable
    {
        event EventHandler CloseButtonClicked;

        void HideNotice();

        void ShowNotice(string noticeId);

        void SetMessage(string format, params object[] args);
    }

    public interface ICommonTopNoticeView : ITopNoticeView
    {
    }

    public interface IIntroNoticeView : ITopNoticeView
    {
    }

    public interface ICommonNoticeView : INoticeView
    {
    }
}
