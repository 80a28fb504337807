/*
 * An intro notice built exactly like the common one: the message text, then a Close button wired
 * to the CloseButtonClicked event.
 */
using Brejc.Common.FileSystem;
using Deska.Theming;
using Maperitive.Gui.Services;

namespace Maperitive.Gui.Views.Notices
{
    public class IntroNoticeView : BuildableTopNoticeViewBase, IIntroNoticeView
    {
        public IntroNoticeView(INoticeboard noticeboard, IThemeProvider themeProvider, IApplicationInfo applicationInfo)
            : base(noticeboard, themeProvider, applicationInfo)
        {
        }

        /// <summary>
        /// Runs from the base Build after both panels exist, so SetMessage must already have been
        /// called.
        /// </summary>
        protected override void Build()
        {
            this.AddMessageLabel();
            this.AddCloseButton("Close");
        }
    }
}
