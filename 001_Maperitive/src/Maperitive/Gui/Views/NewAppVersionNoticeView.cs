/*
 * A notice offering a new application version, with a message label and two buttons: Download
 * raises DownloadButtonClicked and Not Now raises the base close event.
 */
using System;
using Brejc.Common.FileSystem;
using Deska.Theming;
using Maperitive.Gui.Services;
using Maperitive.Gui.Views.Notices;

namespace Maperitive.Gui.Views
{
	public class NewAppVersionNoticeView : BuildableNoticeViewBase, INewAppVersionNoticeView
	{
		public event EventHandler DownloadButtonClicked;

		public NewAppVersionNoticeView(INoticeboard noticeBoard, IThemeProvider themeProvider, 
			IApplicationInfo applicationInfo) : base(noticeBoard, themeProvider, applicationInfo) { }

		protected override void Build()
		{
			AddMessageLabel();
			// Handlers must be subscribed before Build, because the current delegate is passed to
			// the button.
			AddButton("Download", DownloadButtonClicked);
			AddCloseButton("Not Now");
		}
	}
}
