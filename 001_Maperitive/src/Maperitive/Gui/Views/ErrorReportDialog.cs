using System;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Brejc.Common.Resources;
using Deska.FluentWindows;
using Deska.FluentWindows.BuildingBlocks;
using Deska.Infrastructure;
using Deska.Mvp;
using Deska.Theming;
using log4net;


namespace Maperitive.Gui.Views
{
	/// <summary>
	/// Final report dialog to be shown on exceptions happening within the application.
	/// </summary>
	[SuppressMessage("Microsoft.Design", "CA1063:ImplementIDisposableCorrectly")]
	public class ErrorReportDialog: Form, IErrorReportDialog
	{
		/// <summary>
		/// The logger is named after the declaring type. The throw only fires if reflection yields
		/// no type, so a logger is never created without a name.
		/// </summary>
		private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType ?? throw new InvalidOperationException());


		/// <summary>
		/// Used for building our dialog.
		/// </summary>
		private FormBuilder formBuilder;

		/// <summary>
		/// Notice shown when the application is not up to date.
		/// </summary>
		private MultilineLabelBlock noticeLabel;

		/// <summary>
		/// Text box containing the error message.
		/// </summary>
		private TextBoxBuilder messageTextBoxBuilder;

		private readonly IThemeProvider themeProvider;

		/// <summary>
		/// Used to load strings.
		/// </summary>
		private readonly ITextDictionary textDictionary;

		private readonly ISyncContext syncContext;


		/// <param name="themeProvider"></param>
		/// <param name="textDictionary"></param>
		/// <param name="syncContext"></param>
		public ErrorReportDialog(IThemeProvider themeProvider, ITextDictionary textDictionary, ISyncContext syncContext)
		{
			// The IsDebugEnabled guard skips building the message when debug logging is off.
			if (log.IsDebugEnabled)
			{
				// The thread id is logged because WinForms controls belong to the thread that
				// creates them.
				log.DebugFormat("Creating ErrorReportDialog on thread {0}", Thread.CurrentThread.ManagedThreadId);
			}
			this.themeProvider = themeProvider;
			this.textDictionary = textDictionary;
			this.syncContext = syncContext;
			// Build reads themeProvider and textDictionary, so the fields must be assigned before
			// this call.
			Build();
		}


		/// <summary>
		/// Parent form of this view (an "actual" form is needed for this dialog to be used in modal mode). 
		/// </summary>
		public IMainAppView MainAppView { get; set; }

		/// <summary>
		/// Builds this view.
		/// </summary>
		public void Build()
		{
			Theme theme = themeProvider.Theme;

			formBuilder = new FormBuilder(this, "test");
			ShowInTaskbar = false;

			// The size is capped to the working area of the screen the form is on. For example,
			// 1024x768 gives min(800, 665.6) = 665 by min(600, 576) = 576.
			Rectangle workingArea = Screen.GetWorkingArea(this);
			int width = 800;
			int height = 600;
			width = (int)Math.Min(width, workingArea.Width * 0.65);
			height = (int)Math.Min(height, workingArea.Height * 0.75);

			formBuilder.Text("Error").Size(width, height);

			this.messageTextBoxBuilder = formBuilder.AddPanel("Dialog", DockStyle.Fill)
					.AddTextBox("Message")
					.Dock(DockStyle.Fill)
					.Multiline();

			messageTextBoxBuilder
					.Font(theme.FixedFontFamilyName, theme.FixedFontSizeSmall)
					.ScrollBars(ScrollBars.Both);

			MultilineLabelBlock topText = new MultilineLabelBlock("WARNING: While Maperitive does its best to remove any sensitive data from the bug report, the report may still contain some of it (FTP, Web proxy usernames and passwords etc., if you've set them in Maperitive). The 'Report bug' button simply opens a new message in your e-mail client which you can edit before actually sending the e-mail. I strongly suggest examining the contents of the message before sending it. The purpose of this submit form is to help Maperitive's author fix bugs as soon as possible and not to collect sensitive data.\r\nIF YOU ARE NOT 100% SURE OR FEEL THIS MIGHT THREATEN YOUR SECURITY AND/OR PRIVACY, DO NOT SUBMIT BUG REPORTS USING THIS FORM! \r\nInstead, you can send an email to info@vendor.example. \r\nTHANK YOU AND HAVE A NICE DAY!");
			topText.PanelBuilderAction(p =>p.Dock(DockStyle.Top));
			topText.LabelBuilderAction(l => l.Margin(theme.ControlMargins).FontSize(1.1).TextAlign(ContentAlignment.MiddleLeft).AutoSize(true));
			formBuilder.Add(topText);

			string noticeText = "You are not using the latest version of Maperitive. Please update before submitting bug reports. Thanks.";
			// With no text dictionary the built-in English notice is kept.
			if (textDictionary != null)
			{
				noticeText = textDictionary.GetText("Text.ErrorDialog.ShouldUpdate");
			}
			this.noticeLabel = new MultilineLabelBlock(noticeText);
			noticeLabel.PanelBuilderAction(p => p.Dock(DockStyle.Top).BackColor("red"));
			noticeLabel.LabelBuilderAction(l => l.Margin(10).FontSize(1.5).TextAlign(ContentAlignment.MiddleCenter).AutoSize(true));
			// The notice starts hidden, and ShowNoticePanel reveals it.
			formBuilder.Add(noticeLabel).Hidden();


			TableLayoutPanelBuilder bottomPanel = formBuilder.AddTableLayoutPanel(DockStyle.Bottom, 2, 1)
					.AutoSize(AutoSizeMode.GrowAndShrink).AddColumn(SizeType.Percent, 50).AddColumn(SizeType.Percent, 50);

			bottomPanel.GoToCell(0, 0);

			// This button sits in the left half of a 50/50 split, anchored right, so it lines up
			// against the Close button in the right half.
			bottomPanel.AddButton("ReportBug", "&Report bug", (_, _) =>
			{
				// With no subscribers, clicking does nothing.
				if (SendMailButtonClicked != null)
				{
					SendMailButtonClicked(this, EventArgs.Empty);
				}
			}).Anchor(AnchorStyles.Top | AnchorStyles.Right).Margin(3, 3, 10, 3);


			// Close is both the Enter and the Esc button, and either way the dialog returns
			// DialogResult.OK.
			bottomPanel.GoToCell(1, 0).AddDialogButton("Close", "C&lose", DialogResult.OK).SetAsDefault().SetAsCancelButton()
			.Margin(10, 3, 3, 3);
		}


		/// <summary>
		/// Hides the top notice that shows within the message window when the application is not up to date.
		/// </summary>
		public void HideNoticePanel()
		{
			noticeLabel.Hidden();
		}


		/// <summary>
		/// Shows this view.
		/// <returns>
		/// The result of the dialog.
		/// </returns>
		/// </summary>
		public string Run()
		{
			if (log.IsDebugEnabled)
			{
				log.Debug("Starting to run");
			}

			string result;
			// MainAppView must be a Form, because it is cast to Control here and to Form below. A
			// disposed main window cannot own the dialog, so that case falls back to an unowned
			// dialog centred on the screen.
			if ((MainAppView != null) && !((Control)MainAppView).IsDisposed)
			{
				if (log.IsDebugEnabled)
				{
					log.Debug("Running inside the main app");
				}
				StartPosition = FormStartPosition.CenterParent;
				// The syncContext runs ShowDialog on the UI context and hands back the result
				// name, for example "OK".
				result = syncContext.Run(() => ShowDialog((Form)MainAppView).ToString());
			}
			else
			{
				if (log.IsDebugEnabled)
				{
					log.Debug("Running outside the main app");
				}
				StartPosition = FormStartPosition.CenterScreen;
				result = syncContext.Run(() =>
				{
					if (log.IsDebugEnabled)
					{
						log.Debug("Preparing to call ShowDialog()");
					}
					// A failure to show the dialog is logged as Fatal before being rethrown,
					// because this dialog is itself the error-reporting path.
					try
					{
						DialogResult dialogResult = ShowDialog();
						return dialogResult.ToString();
					}
					catch (Exception exc)
					{
						log.Fatal("Error showing the error dialog", exc);
						throw;
					}
				});
			}

			return result;
		}


		/// <summary>
		/// Sets the error report to be shown.
		/// </summary>
		/// <param name="errorReport">An error report string.</param>
		public void SetErrorReport(string errorReport)
		{
			messageTextBoxBuilder.Text(errorReport);
		}


		/// <summary>
		/// Shows the top notice that informs the user that the application is not up to date.
		/// </summary>
		public void ShowNoticePanel()
		{
			noticeLabel.Visible();
		}



		/// <summary>
		/// User clicked the SendMail button.
		/// </summary>
		public event EventHandler SendMailButtonClicked;
	}
}
