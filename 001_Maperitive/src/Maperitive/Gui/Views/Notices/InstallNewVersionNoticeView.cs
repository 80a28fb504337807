/*
 * A notice asking to install a new version, with a message label and two buttons: Install raises
 * InstallButtonClicked and Cancel raises the base close event.
 */
using System;
using Brejc.Common.FileSystem;
using Deska.Theming;
using Maperitive.Gui.Services;

namespace Maperitive.Gui.Views.Notices
{
	public class InstallNewVersionNoticeView : BuildableNoticeViewBase, IInstallNewVersionNoticeView
	{
		public event EventHandler InstallButtonClicked;

		public InstallNewVersionNoticeView(INoticeboard noticeBoard, IThemeProvider themeProvider, 
			IApplicationInfo applicationInfo) : base(noticeBoard, themeProvider, applicationInfo) { }

		protected override void Build()
		{
			AddMessageLabel();
			// Subscribe to InstallButtonClicked before Build, because the button receives the
			// delegate as it is at that point.
			AddButton("Install", InstallButtonClicked);
			AddCloseButton("Cancel");
		}
	}
}
