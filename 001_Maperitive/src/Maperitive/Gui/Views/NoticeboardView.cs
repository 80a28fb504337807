using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Forms;
using Deska.FluentWindows;
using Deska.Infrastructure;
using Deska.Mvp;
using Deska.Texo.WinForms;
using Maperitive.Gui.Services;
using Maperitive.Gui.Views.Notices;


namespace Maperitive.Gui.Views
{
	/// <summary>
	/// NoticeboardView
	/// </summary>
	public class NoticeboardView: INoticeboardView
	{
		/// <summary>
		/// Has this object been disposed of?
		/// </summary>
		private bool disposed;

		[SuppressMessage("Microsoft.Usage", "CA2213:DisposableFieldsShouldBeDisposed", MessageId = "noticeBoardPanel")]
		private PanelBuilder noticeBoardPanel;

		/// <summary>
		/// Every panel change goes through syncContext.Post, and the dictionary is touched only
		/// inside those posted actions.
		/// </summary>
		private readonly ISyncContext syncContext;

		/// <summary>
		/// This maps each view to its panel so RemoveNoticeView can find it. Dictionary.Add throws
		/// if the same view is added twice.
		/// </summary>
		private readonly Dictionary<ITopNoticeView, PanelBuilder> panelsForNotices = new Dictionary<ITopNoticeView, PanelBuilder>();


		/// <summary>
		/// Initializes a new instance of the NoticeboardView class.
		/// </summary>
		public NoticeboardView(IMaperitiveDesktop desktop, ISyncContext syncContext)
		{
			this.syncContext = syncContext;

			// The cast requires the desktop's noticeboard panel to be a WinFormsPanel.
			WinFormsPanel panel = (WinFormsPanel) desktop.NoticeboardPanel;
			Panel addOnsPanel = panel.Control;
			noticeBoardPanel = new PanelBuilder(addOnsPanel);
		}


		/// <summary>
		/// Adds a notice view.
		/// </summary>
		/// <param name="view"></param>
		public void AddNoticeView(ITopNoticeView view)
		{
			syncContext.Post(() =>
			{
				PanelBuilder noticePanel = noticeBoardPanel.AddPanel("Notice", DockStyle.Top);
				// GrowOnly lets the panel grow to fit its content but never shrink, and it keeps a
				// floor of 75 in height.
				noticePanel.AutoSize(AutoSizeMode.GrowOnly);
				noticePanel.MinHeight(75);
				noticePanel.BackColor("#C8E4E3");
				panelsForNotices.Add(view, noticePanel);
				view.Build(noticePanel);
			});
		}


		/// <summary>
		/// Hides the noticeboard.
		/// </summary>
		public void HideNoticeboard()
		{
			syncContext.Post(() => noticeBoardPanel.Hidden());
		}

		/// <summary>
		/// Shows the noticeboard.
		/// </summary>
		public void ShowNoticeboard()
		{
			syncContext.Post(() => noticeBoardPanel.Visible());
		}


		/// <summary>
		/// Removes a notice view.
		/// </summary>
		/// <param name="view"></param>
		public void RemoveNoticeView(ITopNoticeView view)
		{
			// Inside the posted action, the indexer throws KeyNotFoundException for a view that
			// was never added.
			syncContext.Post(() => noticeBoardPanel.Remove(panelsForNotices[view]));
		}


		public void Dispose()
		{
			Dispose(true);
			
			GC.SuppressFinalize(this);
		}


		/// <summary>
		/// Disposes of managed resources.
		///
		/// This method is not thread safe.
		/// </summary>
		[SuppressMessage("Microsoft.Usage", "CA2213:DisposableFieldsShouldBeDisposed", MessageId = "noticeBoardPanel")]
		protected virtual void Dispose(bool disposing)
		{
			if (!this.disposed)
			{
				this.disposed = true;
			}
		}
	}
}
