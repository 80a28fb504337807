using System;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Windows.Forms;
using Brejc.Common.Props;
using Brejc.Common.Tasks;
using Deska.FluentWindows;
using Deska.Infrastructure;
using Deska.Mvp;
using Deska.Theming;


namespace Maperitive.Gui.Views
{
	/// <summary>
	/// A view showing dialog logging progress of tasks being performed.
	/// </summary>
	[SuppressMessage("Microsoft.Design", "CA1063:ImplementIDisposableCorrectly")]
	[Obsolete("If needed, this class has to reimplement some of its functionality")]
	public class TaskExecutionDialog : Form, ITaskExecutionDialog
	{
		private IMainAppView mainAppView;

		private ButtonBuilder buttonCancel;

		private ButtonBuilder buttonOk;

		/// <summary>
		/// Used for building our dialog.
		/// </summary>
		private FormBuilder formBuilder;


		private RichTextBoxBuilder textBoxLog;

		private readonly IThemeProvider themeProvider;

		private readonly ISyncContext syncContext;

		/// <summary>
		/// A null position or size means none was stored, and OnLoad then leaves that value alone.
		/// </summary>
		private int? windowX;

		private int? windowY;

		private int? windowWidth;

		private int? windowHeight;


		/// <summary>
		/// Initializes a new instance of the TaskExecutionDialog class.
		/// </summary>
		[SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
		public TaskExecutionDialog(IThemeProvider themeProvider, ISyncContext syncContext)
		{
			this.themeProvider = themeProvider;
			this.syncContext = syncContext;
			Build();
		}


		/// <summary>
		/// Main app view, if one needs to show as modal.
		/// </summary>
		public IMainAppView MainAppView
		{
			get { return this.mainAppView; }
			set { this.mainAppView = value; }
		}


		/// <returns></returns>
		public string Run()
		{
			if (this.mainAppView != null)
			{
				// The main view must implement IWin32Window to act as the owner of the modal
				// dialog.
				return this.ShowDialog((IWin32Window)this.mainAppView).ToString();
			}

			return this.ShowDialog().ToString();
		}


		#region ITaskExecutionDialog Members

		event EventHandler ITaskExecutionDialog.Shown
		{
			add { Shown += value; }
			remove { Shown -= value; }
		}


		/// <summary>
		/// Raised when the user clicks the cancel button.
		/// </summary>
		public event EventHandler CancelButtonClicked;

		#endregion

		#region ITaskExecutionDialog

		/// <summary>
		/// Adds a log entry.
		/// </summary>
		/// <param name="verbosity"></param>
		/// <param name="message"></param>
		public void AddLogEntry(TaskReportVerbosityLevel verbosity, string message)
		{
			// The whole append is posted to the UI context, so log entries may come from worker
			// threads.
			syncContext.Post(() =>
			{
				// Error and any higher level are shown in red.
				if (verbosity >= TaskReportVerbosityLevel.Error)
				{
					// SelectionColor is set before AppendLine so the appended line takes this
					// colour.
					this.textBoxLog.RichTextBox.SelectionColor = Color.Red;
				}
				else
				{
					this.textBoxLog.RichTextBox.SelectionColor = Color.FromKnownColor(KnownColor.WindowText);
				}

				this.textBoxLog.AppendLine(message);
			});
		}


		/// <summary>
		/// Clears the verbose log.
		/// </summary>
		public void ClearLog()
		{
			// Unlike AddLogEntry and SetTitle, this is not posted, so it must be called on the UI
			// thread.
			this.textBoxLog.RichTextBox.Text = string.Empty;
		}


		/// <summary>
		/// Sets the dialog title.
		/// </summary>
		/// <param name="title"></param>
		public void SetTitle(string title)
		{
			syncContext.Post(() => this.Text = title);
		}


		/// <summary>
		/// Toggles the enabled state of the cancel button.
		/// </summary>
		/// <param name="enabled"></param>
		public void ToggleCancelButtonEnabled(bool enabled)
		{
			// This is applied directly rather than posted, so it needs the UI thread.
			this.buttonCancel.Button.Enabled = enabled;
		}


		/// <summary>
		/// Toggles the enabled state of the ok button.
		/// </summary>
		/// <param name="enabled"></param>
		public void ToggleOkButtonEnabled(bool enabled)
		{
			this.buttonOk.Button.Enabled = enabled;
		}

		#endregion

		#region ISettingsConsumer Members

		/// <param name="schemaBuilder"></param>
		/// <param name="settings"></param>
		public void ConsumeSettings(PropertiesSchemaBuilder schemaBuilder, IUserSettings settings)
		{
			windowX = windowY = 0;
			windowWidth = windowHeight = 0;
		}

		/// <param name="settings"></param>
		public void PersistSettings(IUserSettings settings)
		{
		}

		#endregion

		#region Form overrides

		/// <param name="e"></param>
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);

			// The location is applied only when both coordinates are present.
			if (this.windowX.HasValue && this.windowY.HasValue)
			{
				this.Location = new Point(this.windowX.Value, this.windowY.Value);
			}

			// Without a stored size the dialog is centred on its owner instead. StartPosition is
			// set here in OnLoad.
			if (this.windowWidth.HasValue && this.windowHeight.HasValue)
			{
				this.Size = new Size(this.windowWidth.Value, this.windowHeight.Value);
			}
			else
			{
				this.StartPosition = FormStartPosition.CenterParent;
			}
		}

		#endregion Form overrides

		#region Building

		private void Build()
		{
			this.formBuilder = new FormBuilder(this, "test");
			this.ShowInTaskbar = false;
			this.ControlBox = false;


			Theme theme = this.themeProvider.Theme;
			this.Font = new Font(theme.MainFontFamilyName, theme.MainFontSize);
			this.formBuilder.Text("Task").Size(500, 500);


			FlowLayoutPanelBuilder builder;

			this.textBoxLog = this.formBuilder.AddPanel("Dialog", DockStyle.Fill)
				.Padding(theme.ControlMargins).AddRichTextBox("Message");

			this.textBoxLog
				.Dock(DockStyle.Fill)
				.Multiline()
				.MaxLines(1000)
				.ReadOnly(true)
				.Font(theme.FixedFontFamilyName, theme.FixedFontSizeSmall)
				.ScrollBars(RichTextBoxScrollBars.Both)
				.Margin(theme.ControlMargins);


			// Right-to-left flow puts the first button added, Cancel, at the far right, with OK to
			// its left.
			builder = this.formBuilder.AddFlowLayoutPanel(DockStyle.Bottom, FlowDirection.RightToLeft);
			this.buttonCancel = builder.AddButton("Cancel", "Cancel", (o, e) =>
			{
				if (this.CancelButtonClicked != null)
				{
					this.CancelButtonClicked(this, EventArgs.Empty);
				}
			}).Margin(0, theme.ControlMargins, theme.ControlMargins, theme.ControlMargins);

			// OK is the Enter button and closes with DialogResult.OK, which Run returns as "OK".
			this.buttonOk = builder.AddDialogButton("Ok", "OK", DialogResult.OK).SetAsDefault()
				.Margin(0, theme.ControlMargins, theme.ControlMargins, theme.ControlMargins);
		}

		#endregion
	}
}
