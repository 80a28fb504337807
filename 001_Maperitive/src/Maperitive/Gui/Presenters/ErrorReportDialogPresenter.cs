using System.Reflection;

namespace Maperitive.Gui.Presenters
{
	using System;
	using System.Diagnostics.CodeAnalysis;
	using System.Globalization;
	using System.Net.Mail;
	using Brejc.Common.Misc;
	using Deska.Mvp;
	using log4net;
	using Maperitive.Gui.Views;
	using Maperitive.Services;

	/// <summary>
	/// Presenter for the error report dialog.
	/// </summary>
	public class ErrorReportDialogPresenter : DialogPresenterBase<IErrorReportDialog>
	{
		private static readonly ILog log = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);
		private bool alwaysAllowBugReport;
		private Exception exception;
		private AppDiagnosticsReport report;
		private readonly IMailService mailService;
		private readonly IMaperitiveConfiguration maperitiveConfiguration;
		private readonly IAppDiagnosticsFactory appDiagnosticsFactory;

		/// <summary>
		/// Constructs a new presenter.
		/// </summary>
		/// <param name="view">The presenter's view.</param>
		/// <param name="mailService">The mail message sending service.</param>
		/// <param name="maperitiveConfiguration">The Maperitive configuration.</param>
		/// <param name="appDiagnosticsFactory">The app diagnostics factory.</param>
		public ErrorReportDialogPresenter(
			IErrorReportDialog view,
			IMailService mailService,
			IMaperitiveConfiguration maperitiveConfiguration,
			IAppDiagnosticsFactory appDiagnosticsFactory)
			: base(view)
		{
			this.mailService = mailService;
			this.maperitiveConfiguration = maperitiveConfiguration;
			this.appDiagnosticsFactory = appDiagnosticsFactory;
			view.SendMailButtonClicked += this.OnSendMailButtonClicked;
		}

		/// <summary>
		/// Gets or sets a value indicating whether to check the always allow bug option.
		/// </summary>
		public bool AlwaysAllowBugReport
		{
			get { return alwaysAllowBugReport; }
			set { alwaysAllowBugReport = value; }
		}

		/// <summary>
		/// Sets the exception the error report is about.
		/// </summary>
		/// <param name="exception">The exception to set.</param>
		public void SetException(Exception exception)
		{
			// This must be called before the mail button is used, because the mail subject and
			// body are read from the report built here.
			this.exception = exception;
			this.ConstructErrorReport();
			View.SetErrorReport(report.ToString());
		}

		/// <summary>
		/// Runs the dialog.
		/// </summary>
		/// <returns>The execution results.</returns>
		public override string Run()
		{
			if (log.IsDebugEnabled)
			{
				log.Debug("Run started");
			}

			// The notice panel is hidden every time before the dialog is shown.
			View.HideNoticePanel();

			if (log.IsDebugEnabled)
			{
				log.Debug("Notice panel hidden, calling the base.Run()");
			}

			return base.Run();
		}

		protected override string DialogId
		{
			get { return "ErrorReport"; }
		}

		private void ConstructErrorReport()
		{
			// The lease hands the diagnostics object back to the factory on dispose, so the
			// snapshot must be taken inside this block.
			using (FactoryLease<IAppDiagnostics> diagnosticsService =
				new FactoryLease<IAppDiagnostics>(appDiagnosticsFactory.CreateAppDiagnostics(), appDiagnosticsFactory))
			{
				this.report = diagnosticsService.Obj.CreateSnapshotReport(exception);
			}
		}

		private void OnSendMailButtonClicked(object sender, EventArgs e)
		{
			this.SendBugReportMailMessage();
		}

		private void SendBugReportMailMessage()
		{
			MailMessage message = new MailMessage();
			message.To.Add(this.maperitiveConfiguration.MaperitiveSupportMail);
			// Invariant culture keeps the subject format independent of the user's locale.
			string formattedSubject = String.Format(CultureInfo.InvariantCulture, "Maperitive v{0} Error Report", report.AppVersion);
			message.Subject = formattedSubject;
			message.Body = report.ToString();

			// Only ProgramRunnerException is caught and logged; any other exception from Send
			// propagates out of the button handler.
			try
			{
				this.mailService.Send(message);
			}
			catch (ProgramRunnerException ex)
			{
				log.Error("Could not send e-mail", ex);
			}
		}
	}
}
