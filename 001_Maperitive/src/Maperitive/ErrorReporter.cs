namespace Maperitive
{
    using System;
    using Deska.Mvp;
    using Karta.Infrastructure;

    /// <summary>
    /// Default implementation of an <see cref="IErrorReporter"/>.
    /// </summary>
    public class ErrorReporter : IErrorReporter
    {
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(typeof(ErrorReporter));
        private readonly IDialogsRunner dialogsRunner;

        /// <summary>
        /// Initializes a new instance of the <see cref="ErrorReporter"/> class.
        /// </summary>
        /// <param name="dialogsRunner">The dialogs runner.</param>
        public ErrorReporter(IDialogsRunner dialogsRunner)
        {
            this.dialogsRunner = dialogsRunner;
        }

        /// <summary>
        /// Reports the failure.
        /// </summary>
        /// <param name="ex">The exception.</param>
        public void ReportError(Exception ex)
        {
            // Logged before the dialog is shown, so the error is recorded even if showing the
            // dialog fails.
            log.Error("Error", ex);
            // Fully qualified presenter type, passed the exception through SetException before the
            // dialog runs.
            this.dialogsRunner.Run<Maperitive.Gui.Presenters.ErrorReportDialogPresenter>(x => x.SetException(ex));
        }
    }
}
