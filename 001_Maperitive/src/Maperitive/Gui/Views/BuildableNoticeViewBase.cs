/*
 * Base for notice banners shown on a noticeboard. The public Build receives a panel builder and
 * styles it with the current theme's margins and a fixed border. It then creates an info panel
 * that fills the banner and a command panel docked to the right, and calls the subclass Build to
 * fill them. Subclasses fill the panels from their Build through AddMessageLabel, AddButton and
 * AddCloseButton. SetMessage must run before Build, because the label or text box takes a copy of
 * the message text when it is created.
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
using Maperitive.Gui.Models;
using Maperitive.Gui.Services;
using Maperitive.Gui.Views.Notices;

namespace Maperitive.Gui.Views
{
	public abstract class BuildableNoticeViewBase : ITopNoticeView, IBuildableView
	{
		public event EventHandler CloseButtonClicked;

		private readonly IApplicationInfo applicationInfo;
		private readonly INoticeboard noticeBoard;
		private readonly IThemeProvider themeProvider;

		private FlowLayoutPanelBuilder commandPanel;
		private PanelBuilder infoPanel;
		private string message;

		protected BuildableNoticeViewBase(INoticeboard noticeBoard, IThemeProvider themeProvider, 
			IApplicationInfo applicationInfo)
		{
			this.noticeBoard = noticeBoard;
			this.themeProvider = themeProvider;
			this.applicationInfo = applicationInfo;
		}

		protected INoticeboard NoticeBoard
		{
			get { return this.noticeBoard; }
		}

		protected FlowLayoutPanelBuilder CommandPanel
		{
			get { return this.commandPanel; }
			set { this.commandPanel = value; }
		}

		protected PanelBuilder InfoPanel
		{
			get { return this.infoPanel; }
			set { this.infoPanel = value; }
		}

		public void HideNotice()
		{
			this.noticeBoard.HideNotice(this);
		}

		public void ShowNotice(string noticeId)
		{
			this.noticeBoard.ShowNotice(this);
		}

		[SuppressMessage("Microsoft.Usage", "CA1816:CallGCSuppressFinalizeCorrectly")]
		[SuppressMessage("Microsoft.Design", "CA1063:ImplementIDisposableCorrectly")]
		public void Dispose() { }

		protected abstract void Build();

		/// <summary>
		/// Throws InvalidCastException if viewBuilder is not a PanelBuilder. InfoPanel and
		/// CommandPanel stay null until this method runs, so the helper methods work only when
		/// called from the subclass Build at its end.
		/// </summary>
		public void Build(object viewBuilder)
		{
			Theme currentTheme = this.themeProvider.Theme;
			PanelBuilder layoutControl = (PanelBuilder) viewBuilder;

			layoutControl.Margin(currentTheme.ControlMargins).Padding(currentTheme.ControlMargins);
			layoutControl.BorderStyle(BorderStyle.FixedSingle);

			this.infoPanel = layoutControl.AddPanel(DockStyle.Fill).AutoSize(AutoSizeMode.GrowOnly);
			this.infoPanel.BackColor("#C8E4E3");

			this.commandPanel = layoutControl.AddFlowLayoutPanel(DockStyle.Right, FlowDirection.LeftToRight);
			this.commandPanel.AutoSize(AutoSizeMode.GrowAndShrink);
			Build();
		}

		public virtual void SetMessage(string format, params object[] args)
		{
			// Formats with the invariant culture, so SetMessage("{0} maps", 3) stores "3 maps".
			// Calling it after Build does not change a label that is already built.
			this.message = string.Format(CultureInfo.InvariantCulture, format, args);
		}

		protected void AddButton(string title, EventHandler clickHandler)
		{
			var buttonBuilder = this.commandPanel.AddButton("xx", title, clickHandler);
			buttonBuilder.Anchor(AnchorStyles.Top);
		}

		protected void AddCloseButton(string title)
		{
			// Passes the event's delegate as it stands at this moment. Handlers for
			// CloseButtonClicked must therefore be attached before Build, or they never reach the
			// button.
			AddButton(title, this.CloseButtonClicked);
		}

		protected void AddMessageLabel()
		{
			// Under Mono the message goes into a multiline text box with a vertical scroll bar
			// instead of a multiline label block. Both fill the info panel and use a 1.2 font
			// size.
			if (!applicationInfo.IsMono)
			{
				MultilineLabelBlock multilineLabelBlock = new MultilineLabelBlock(message);
				multilineLabelBlock.LabelBuilderAction(x =>
				{
					x.FontSize(1.2).TextAlign(ContentAlignment.MiddleLeft).Dock(DockStyle.Fill).AutoSize(true);
				});
				this.InfoPanel.Add(multilineLabelBlock);
			}
			else
			{
				TextBoxBuilder messageTextBox = InfoPanel.AddTextBox("xxxx");
				messageTextBox.ScrollBars(ScrollBars.Vertical);
				messageTextBox.AutoSize(true).Multiline().FontSize(1.2).Dock(DockStyle.Fill).AutoSize(true).Text(message);
			}
		}
	}
}
