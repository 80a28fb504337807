/*
 * Two INoticeboard implementations keep a list of shown notice views. The board is shown when a
 * notice is added and hidden when the last listed notice is removed. The first one is a screen
 * presenter and calls ShowNoticeboard on every add. The second holds the view directly and calls
 * ShowNoticeboard only when the list goes from empty to one notice.
 */
namespace Maperitive.Gui.Presenters
{
	using System.Collections.Generic;
	using Deska.EventHandling;
	using Deska.Mvp;
	using Maperitive.Gui.Services;
	using Maperitive.Gui.Views;
	using Maperitive.Gui.Views.Notices;

	/// <summary>
	/// Presenter for the notice board area.
	/// </summary>
	public class NoticeboardPresenter : ScreenPresenterBase<INoticeboardView>, INoticeboard
	{
		private List<ITopNoticeView> shownNoticeViews = new List<ITopNoticeView>();

		public NoticeboardPresenter(INoticeboardView view)
			: base(view)
		{
		}

		/// <summary>
		/// Hiding a notice that is not in the list does nothing, because Remove returns false and
		/// the view is not touched.
		/// </summary>
		public void HideNotice(ITopNoticeView noticeView)
		{
			if (this.shownNoticeViews.Remove(noticeView))
			{
				this.View.RemoveNoticeView(noticeView);
				if (!this.HasAnyNoticeViews)
				{
					this.View.HideNoticeboard();
				}
			}
		}

		/// <summary>
		/// The same notice can be added twice. Remove drops only the first occurrence, so after one
		/// HideNotice an entry remains and the board stays visible.
		/// </summary>
		public void ShowNotice(ITopNoticeView noticeView)
		{
			this.View.AddNoticeView(noticeView);
			this.View.ShowNoticeboard();
			this.shownNoticeViews.Add(noticeView);
		}

		private bool HasAnyNoticeViews
		{
			get { return this.shownNoticeViews.Count > 0; }
		}
	}

	public class NoticeBoardPresenter : INoticeboard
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
			// The board is shown only on the first notice. Later notices are added to a board that
			// is already visible.
			if (this.shownNoticeViews.Count == 0)
			{
				this.view.ShowNoticeboard();
			}
			this.shownNoticeViews.Add(noticeView);
		}
	}
}
