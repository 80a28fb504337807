/*
 * Shows a general top notice under the key "Common", with a message set either at construction or
 * later through SetMessage.
 */
using System.Diagnostics.CodeAnalysis;
using Maperitive.Gui.Views.Notices;

namespace Maperitive.Gui.Presenters.Notices
{
    [SuppressMessage("Microsoft.Design", "CA1063:ImplementIDisposableCorrectly")]
    public class CommonNotice : NoticeBase<ICommonTopNoticeView>, ICommonNotice
    {
        private string message;
        
        public CommonNotice(ICommonTopNoticeView view)
            : base(view)
        {
        }

        public CommonNotice(ICommonTopNoticeView view, string message)
            : this(view)
        {
            this.message = message;
        }
        
        public void SetMessage(string value)
        {
            this.message = value;
        }
        
        public override void Show()
        {
            // The close button is wired on every Show, so each call adds one more handler. The
            // message may still be null if neither the constructor nor SetMessage supplied one.
            this.SubscribeToCloseButtonClickedEvent();
            this.View.SetMessage(this.message);
            this.View.ShowNotice("Common");
        }
    }
}
