using Maperitive.Gui.Views.Notices;

namespace Maperitive.Gui.Services
{
	public interface INoticeboard
	{
		void HideNotice(ITopNoticeView noticeView);

		void ShowNotice(ITopNoticeView noticeView);
	}
}
