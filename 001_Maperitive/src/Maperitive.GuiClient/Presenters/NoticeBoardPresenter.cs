using System.Collections.Generic;
using Maperitive.Gui.Services;
using Maperitive.Gui.Views;
using Maperitive.Gui.Views.Notices;

namespace Maperitive.Gui.Presenters
{
	public class NoticeBoardPresenter : INoticeBoard
	{
		private List<INoticeView> shownNoticeViews = new List<INoticeView>();
		private readonly INoticeBoardView view;
		public NoticeBoardPresenter(INoticeBoardView view)
		{
			this.view = view;
		}

		public void HideNotice(INoticeView noticeView)
		{
			if (this.shownNoticeViews.Remove(noticeView))
			{
				this.view.RemoveNoticeView(noticeView);
				if (this.shownNoticeViews.Count == 0)
				{
					this.view.HideNoticeBoard();
				}
			}
		}

		public void ShowNotice(INoticeView noticeView)
		{
			this.view.AddNoticeView(noticeView);
			if (this.shownNoticeViews.Count == 0)
			{
				this.view.ShowNoticeBoard();
			}
			this.shownNoticeViews.Add(noticeView);
		}
	}
}
