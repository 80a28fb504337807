/*
 * Base for the notice views shown through the noticeboard. Callers set the message with SetMessage
 * and then call ShowNotice, which stores the id and hands this view to the noticeboard. Build then
 * receives a PanelBuilder, names it after the id and creates a filled info panel and a
 * right-docked button panel. Finally it calls the subclass's Build, which fills both panels
 * through AddMessageLabel and AddButton. SetMessage and ShowNotice must run before Build, because
 * Build reads the message and the id.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using Brejc.Common.FileSystem;
using Deska;
using Deska.FluentWindows;
using Deska.FluentWindows.BuildingBlocks;
using Deska.Theming;
using Maperitive.Gui.Services;

namespace Maperitive.Gui.Views.Notices
{
    public abstract class BuildableTopNoticeViewBase : ITopNoticeView, IDisposable, IBuildableView
    {
        private readonly IApplicationInfo applicationInfo;
        private readonly INoticeboard noticeboard;
        private readonly IThemeProvider themeProvider;
        private FlowLayoutPanelBuilder commandPanel;
        private PanelBuilder infoPanel;
        private string message;
        private PanelBuilder panelBuilder;
        /// <summary>
        /// Assigned by ShowNotice and used as the panel's control name in Build.
        /// </summary>
        private string noticeId;

        protected BuildableTopNoticeViewBase(INoticeboard noticeboard, IThemeProvider themeProvider, IApplicationInfo applicationInfo)
        {
            this.noticeboard = noticeboard;
            this.themeProvider = themeProvider;
            this.applicationInfo = applicationInfo;
        }

        protected INoticeboard Noticeboard { get { return noticeboard; } }

        protected FlowLayoutPanelBuilder CommandPanel { get { return commandPanel; } set { commandPanel = value; } }

        protected PanelBuilder InfoPanel { get { return infoPanel; } set { infoPanel = value; } }

        #region ITopNoticeView Members

        /// <summary>
        /// Raised by the button that AddCloseButton creates.
        /// </summary>
        public event EventHandler CloseButtonClicked;

        public void HideNotice()
        {
            this.noticeboard.HideNotice(this);
        }

        public void ShowNotice(string noticeId)
        {
            this.noticeId = noticeId;
            this.noticeboard.ShowNotice(this);
        }

        [SuppressMessage("Microsoft.Usage", "CA1816:CallGCSuppressFinalizeCorrectly")]
        [SuppressMessage("Microsoft.Design", "CA1063:ImplementIDisposableCorrectly")]
        public void Dispose()
        {
        }

        #endregion

        #region IBuildableView Members

        public void Build(object viewBuilder)
        {
            Theme theme = this.themeProvider.Theme;
            // The cast throws if the builder is not a PanelBuilder.
            this.panelBuilder = (PanelBuilder)viewBuilder;
            this.panelBuilder.Control.Name = this.noticeId;
            this.panelBuilder.Margin(theme.ControlMargins).Padding(theme.ControlMargins);
            this.panelBuilder.BorderStyle(BorderStyle.FixedSingle);
            // The info panel fills the remaining space and only grows, while the command panel on
            // the right grows and shrinks with its buttons.
            this.infoPanel = this.panelBuilder.AddPanel("Notice", DockStyle.Fill).AutoSize(AutoSizeMode.GrowOnly);
            this.infoPanel.BackColor("#C8E4E3");
            this.commandPanel = this.panelBuilder.AddFlowLayoutPanel(DockStyle.Right, FlowDirection.LeftToRight);
            this.commandPanel.AutoSize(AutoSizeMode.GrowAndShrink);
            // The subclass fills the panels only after both of them exist.
            this.Build();
        }

        #endregion

        public virtual void SetMessage(string format, params object[] args)
        {
            // Formatting uses the invariant culture. Only the result is stored, and
            // AddMessageLabel reads it later.
            message = string.Format(CultureInfo.InvariantCulture, format, args);
        }

        protected abstract void Build();

        protected void AddButton(string title, string buttonId, EventHandler clickHandler)
        {
            // Buttons are added left to right in the order of the calls.
            this.commandPanel.AddButton(buttonId, title, clickHandler).Anchor(AnchorStyles.Top);
        }

        /// <summary>
        /// The event's current handler list is passed as a delegate value, so only handlers
        /// subscribed before this runs are attached to the button.
        /// </summary>
        protected void AddCloseButton(string title) { this.AddButton(title, "Close", this.CloseButtonClicked); }

        protected void AddMessageLabel()
        {
            // Outside Mono the message is shown as a multiline label. On Mono it is shown as a
            // multiline text box with a vertical scroll bar.
            if (!applicationInfo.IsMono)
            {
                var label = new MultilineLabelBlock(message);
                label.LabelBuilderAction(
                    x => x.FontSize(1.2).TextAlign(ContentAlignment.MiddleLeft).Dock(DockStyle.Fill).AutoSize(true));
                this.InfoPanel.Add(label);
            }
            else
            {
                var txtbox = this.InfoPanel.AddTextBox("xxxx");
                txtbox.ScrollBars(ScrollBars.Vertical);
                // Text(message) replaces the initial text given to AddTextBox.
                txtbox.AutoSize(true).Multiline().FontSize(1.2).Dock(DockStyle.Fill).AutoSize(true).Text(message);
            }
        }
    }
}
