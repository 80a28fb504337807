using System.Collections.Generic;
using Maperitive.Gui.Services;
using Maperitive.Gui.Views;
using Maperitive.Gui.Views.Notices;

namespace Maperitive.Gui.Presenters
{
	public class NoticeBoardPresenter : INoticeBoard
	{
		private List<ITopNoticeView> shownNoticeViews = new List<ITopNoticeView>();
		private readonly INoticeboardView view;
		public NoticeBoardPresenter(INoticeboardView view)
		{
			this.view = view;
		}

		public void HideNotice(ITopNoticeView noticeView)
		{
			if (this.shownNoticeViews.Remove(noticeView))
			{
				this.view.RemoveNoticeView(noticeView);
				if (this.shownNoticeViews.Count == 0)
				{
					this.view.HideNoticeboard();
				}
			}
		}

		public void ShowNotice(ITopNoticeView noticeView)
		{
			this.view.AddNoticeView(noticeView);
			if (this.shownNoticeViews.Count == 0)
			{
				this.view.ShowNoticeboard();
			}
			this.shownNoticeViews.Add(noticeView);
		}
	}
}
