/*
 * A plain notice that shows the message set through SetMessage, with one Close button that raises
 * the base close event.
 */
using Brejc.Common.FileSystem;
using Deska.Theming;
using Maperitive.Gui.Services;

namespace Maperitive.Gui.Views.Notices
{
	public class CommonNoticeView : BuildableNoticeViewBase, ICommonNoticeView
	{
		public CommonNoticeView(INoticeboard noticeBoard, IThemeProvider themeProvider, 
			IApplicationInfo applicationInfo) : base(noticeBoard, themeProvider, applicationInfo) { }

		protected override void Build()
		{
			AddMessageLabel();
			AddCloseButton("Close");
		}
	}
}
