/*
 * A modal dialog without a control box that tells the user the running version is obsolete and
 * offers to download the newer release. The constructor builds the form at once; SetUpdateInfo
 * then writes the message and records the release. Run shows the dialog over the main window
 * through the sync context. Clicking Update disables the button and downloads the release file
 * through a task executor. Once the download succeeds, the file is handed to the update launcher.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using Brejc.Common.Events;
using Brejc.Common.Tasks;
using Deska.Infrastructure;
using Deska.Mvp;
using Deska.Texo;
using Deska.Texo.WinForms;
using Deska.Theming;
using Maperitive.Processing;
using Maperitive.Processing.Tasks;
using Maperitive.Updating;
using Padding = Deska.Texo.Padding;

namespace Maperitive.Gui.Views
{
	[SuppressMessage("Microsoft.Design", "CA1063:ImplementIDisposableCorrectly")]
	public partial class MandatoryUpdateDialog : Form, IMandatoryUpdateDialog
	{
		private readonly IMainAppView mainAppView;
		private readonly ITexoFactoryOfFactories texoFactoryOfFactories;
		private readonly ITexoFactory texoFactory;
		private readonly IThemeProvider themeProvider;
		private readonly ISyncContext syncContext;
		private readonly ITaskFactory taskFactory;
		private readonly ITaskSensitiveExecutorFactory taskExecutorFactory;
		private readonly IAppUpdateLauncher appUpdateLauncher;
		private ITextBox textBox;
		private IButton updateButton;
		private AppReleaseInfo updateRelease;

		public MandatoryUpdateDialog(IMainAppView mainAppView, ITexoFactoryOfFactories texoFactoryOfFactories, ITexoFactory texoFactory, IThemeProvider themeProvider,
			ISyncContext syncContext, ITaskFactory taskFactory, ITaskSensitiveExecutorFactory taskExecutorFactory, IAppUpdateLauncher appUpdateLauncher)
		{
			this.mainAppView = mainAppView;
			this.texoFactoryOfFactories = texoFactoryOfFactories;
			this.texoFactory = texoFactory;
			this.themeProvider = themeProvider;
			this.syncContext = syncContext;
			this.taskFactory = taskFactory;
			this.taskExecutorFactory = taskExecutorFactory;
			this.appUpdateLauncher = appUpdateLauncher;
			Build();
		}

		#region IMandatoryUpdateDialog Members

		/// <summary>
		/// ShowDialog runs through syncContext.Run and the DialogResult is returned by name, for
		/// example "OK" or "Cancel". The main view is cast to Form so it can act as the owner.
		/// </summary>
		public string Run()
		{
			StartPosition = FormStartPosition.CenterParent;
			return syncContext.Run(() => ShowDialog((Form)mainAppView).ToString());
		}

		public void SetUpdateInfo(Version currentVersion, AppReleaseInfo newVersion, string obsoletenessReason)
		{
			// Stored for OnUpdateButtonClicked, which reads its DownloadUrl, so this call must
			// come before the button is used.
			updateRelease = newVersion;
			Theme theme = themeProvider.Theme;
			StringBuilder sb = new StringBuilder();
			sb.AppendFormat("Maperitive version ({0}) you are running is obsolete and needs to be updated before you can use Maperitive. ", currentVersion);
			// The reason sentence is added only for a non-empty reason: passing "old format" adds
			// "The reason: old format. ".
			if (!string.IsNullOrEmpty(obsoletenessReason))
			{
				sb.AppendFormat("The reason: {0}. ", obsoletenessReason);
			}

			sb.AppendLine();
			sb.AppendFormat("Press the Update button to automatically download and update Maperitive to version {0}.", newVersion.Version);
			// Text is appended, not replaced, so each call adds another copy of the heading and
			// message. The heading is bold at 1.5 times the main font size, and the body is 1.1
			// times.
			this.textBox.AppendText("Maperitive Mandatory Update" + Environment.NewLine, SystemColors.WindowText.ToArgb(), theme.MainFontFamilyName, theme.MainFontSize * 1.5f, true, false);
			this.textBox.AppendText(Environment.NewLine + sb, SystemColors.WindowText.ToArgb(), theme.MainFontFamilyName, theme.MainFontSize * 1.1f, false, false);
		}

		#endregion

		private void Build()
		{
			this.Text = "Maperitive Update";
			this.Width = 600;
			this.Height = 400;
			this.ShowInTaskbar = false;
			this.ShowIcon = false;
			// With ControlBox off, the title bar has no close button.
			this.ControlBox = false;
			ITexoPanel mainPanel = texoFactory.CreatePanel(this);
			ITexoPanel textPanel = BuildTextPanel();
			IButtonGroupPanel buttonGroup = this.BuildButtonsPanel();
			texoFactoryOfFactories.GetTexoLayout(mainPanel).VerticalPanels(textPanel, buttonGroup);
		}

		private ITexoPanel BuildTextPanel()
		{
			Theme theme = this.themeProvider.Theme;
			ITexoPanel panel = texoFactory.CreatePanel();
			panel.ElementPadding = new Padding(theme.ControlMargins, theme.ControlMargins, theme.ControlMargins, 0);
			this.textBox = texoFactory.CreateTextBox();
			this.textBox.ReadOnly = true;
			this.textBox.IsFluid = true;
			this.textBox.Multiline = true;
			((TextBoxBase)((WinFormsTexoGuiElementBase)this.textBox).Control).BorderStyle = BorderStyle.None;
			texoFactoryOfFactories.GetTexoLayout(panel).Fill(this.textBox);
			return panel;
		}

		/// <summary>
		/// Creates a fixed-size button in the theme's button font, with the group's horizontal and
		/// vertical padding as margins on every side.
		/// </summary>
		private IButton CreateButton(Theme theme, string title)
		{
			IButton button = texoFactory.CreateButton();
			button.Title = title;
			button.SetAutoSize(false);
			button.SetFont(theme.ButtonFontFamilyName, theme.ButtonFontSize, false);
			button.ElementMargin = new Padding(theme.ButtonGroupPaddingHorizontal, theme.ButtonGroupPaddingVertical, theme.ButtonGroupPaddingHorizontal, theme.ButtonGroupPaddingVertical);
			return button;
		}

		private void OnUpdateButtonClicked(IButton button)
		{
			// Disabling the button first keeps a second click from starting another download while
			// this one runs.
			this.updateButton.IsEnabled = false;
			IDownloadFileTask downloadTask = this.taskFactory.CreateDownloadFileTask();
			// new Uri throws UriFormatException if DownloadUrl is not a valid absolute URI.
			downloadTask.Url = new Uri(this.updateRelease.DownloadUrl);
			downloadTask.DownloadSuccessfulAction = this.OnDownloadSuccessful;
			this.taskExecutorFactory.CreateExecutorForTask(downloadTask, true).BeginTask(downloadTask);
		}

		private void OnDownloadSuccessful(Uri downloadUrl, string downloadedFileName)
		{
			this.appUpdateLauncher.LaunchUpdate(downloadedFileName, true);
		}
	}
}
