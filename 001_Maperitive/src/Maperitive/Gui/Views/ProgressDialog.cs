using System;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Windows.Forms;
using Deska.FluentWindows;
using Deska.Theming;


namespace Maperitive.Gui.Views
{
	/// <summary>
	/// Dialog that communicates task progress.
	/// </summary>
	public class ProgressDialog: Form, IProgressDialog
	{
		/// <summary>
		/// Raised when the user clicks the cancel button.
		/// </summary>
		public event EventHandler CancelButtonClicked;

		/// <summary>
		/// Used for building our dialog.
		/// </summary>
		private FormBuilder formBuilder;


		private LabelBuilder progressLabelBuilder;

		private readonly IThemeProvider themeProvider;


		/// <summary>
		/// Initializes a dialog that communicates task progress.
		/// </summary>
		public ProgressDialog(IThemeProvider themeProvider)
		{
			this.themeProvider = themeProvider;
			// Build ignores its argument, so null is passed.
			Build(null);
		}


		/// <summary>
		/// Builds this view.
		/// </summary>
		[SuppressMessage("Microsoft.Usage", "CA1801:ReviewUnusedParameters", MessageId = "viewBuilder")]
		public void Build(object viewBuilder)
		{
			formBuilder = new FormBuilder(this, "test");
			ShowInTaskbar = false;
			// Without the control box there is no title-bar close button, which leaves Cancel as
			// the on-screen way out.
			ControlBox = false;

			Theme theme = themeProvider.Theme;
			// The font is set on the form so the child controls inherit it.
			this.Font = new Font(theme.MainFontFamilyName, theme.MainFontSize);
			formBuilder.Text("Task").Size(500, 200);

			progressLabelBuilder = formBuilder.AddPanel("ProgressPanel", DockStyle.Fill).Padding(theme.ControlMargins).AddLabel("ProgressLabel");

			formBuilder.AddTableLayoutPanel(DockStyle.Bottom, 1, 1).GoToCell(0, 0)
				.AddButton("Cancel", "Cancel", (o, e) =>
				{
					// With no subscribers, Cancel does nothing.
					if (CancelButtonClicked != null)
					{
						CancelButtonClicked(this, EventArgs.Empty);
					}
				}).Margin(0, theme.ControlMargins, theme.ControlMargins, theme.ControlMargins)
			;
		}


		/// <summary>
		/// Sets the text being displayed.
		/// </summary>
		/// <param name="text">Text to set to the dialog.</param>
		public void SetProgressText(string text)
		{
			progressLabelBuilder.Text(text);
		}


		#region IProgressDialog Members

		/// <summary>
		/// This forwards to Form.Shown so callers holding only IProgressDialog can still react once
		/// the dialog is visible.
		/// </summary>
		event EventHandler IProgressDialog.Shown
		{
			add { Shown += value; }
			remove { Shown -= value; }
		}

		#endregion
	}
}
