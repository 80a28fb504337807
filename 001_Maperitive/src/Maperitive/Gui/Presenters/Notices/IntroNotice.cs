/*
 * Shows the welcome notice with a fixed message and a close button that hides it.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Maperitive.Gui.Views.Notices;

namespace Maperitive.Gui.Presenters.Notices
{
    [SuppressMessage("Microsoft.Design", "CA1063:ImplementIDisposableCorrectly")]
    public class IntroNotice : NoticeBase<IIntroNoticeView>, IIntroNotice
    {
        public IntroNotice(IIntroNoticeView view)
            : base(view)
        {
        }

        public override void Show()
        {
            this.SubscribeToCloseButtonClickedEvent();
            // The message uses {0} markers to separate its paragraphs and is handed
            // Environment.NewLine as the value for them.
            this.View.SetMessage("Welcome to Maperitive, a desktop application for drawing maps based on " +
                    "OpenStreetMap and GPS data.{0}If you are new to Maperitive, please type 'help' (without quotes) in the command prompt at the bottom of the window.{0}You can also submit feedback by entering 'send-feedback' command.{0}There are still a lot of things missing. " +
                    "Please send suggestions and bug reports.{0}If you want to ask questions, or you need help and be informed about latest Maperitive news, you " +
                    "are welcome to join Maperitive Google group.", Environment.NewLine);
            // "Intro" is the key given to the view for this notice, in place of the "Notice"
            // default in NoticeBase.
            this.View.ShowNotice("Intro");
        }
    }
}
