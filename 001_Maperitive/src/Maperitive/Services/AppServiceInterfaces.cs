// Small application services: diagnostics, mail, documentation, configuration.
using System;
using System.Net.Mail;
using Brejc.Common.Misc;

namespace Maperitive.Services
{
    /// <summary>
    /// Two ways to build an AppDiagnosticsReport: with no argument, or passing the Exception the
    /// report is made for.
    /// </summary>
    public interface IAppDiagnostics
    {
        AppDiagnosticsReport CreateSnapshotReport();

        AppDiagnosticsReport CreateSnapshotReport(Exception exception);
    }

    public interface IAppDiagnosticsFactory : IFactory
    {
        IAppDiagnostics CreateAppDiagnostics();
    }

    public interface IMailService
    {
        void Send(MailMessage message);
    }

    public interface IDocumentationBrowsing
    {
        void OpenDocPage(string pageUrl, bool openInNewWindow);
    }

    public interface IMaperitiveConfiguration
    {
        string MaperitiveSupportMail { get; }
    }

    /// <summary>
    /// The support mail address is a constant in code and is not read from any settings, so
    /// changing it means rebuilding.
    /// </summary>
    public class MaperitiveConfiguration : IMaperitiveConfiguration
    {
        public string MaperitiveSupportMail
        {
            get { return "support@maps.example"; }
        }
    }
}
