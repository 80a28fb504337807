/*
 * Announces a new release with its change log and, if the user agrees, downloads it and then
 * raises an install notice. SetChangeLog must be called before Show, because both Show and the
 * download handler read the stored release data. Show posts the dialog through the sync context.
 * The Download button starts a download task through an executor, and its success callback gets an
 * install notice from the factory, passes it the downloaded file name and shows it.
 */
using Brejc.Common.Tasks;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Text;
using Maperitive.Updating;
using log4net;
using Maperitive.Processing;
using Maperitive.Processing.Tasks;
using Deska.Infrastructure;
using Maperitive.Gui.Views;

namespace Maperitive.Gui.Presenters.AppUpdatePresenters
{
    [SuppressMessage("Microsoft.Design", "CA1063:ImplementIDisposableCorrectly")]
    public class NewAppVersionNotice : AppUpdateNoticeBase, INewAppVersionNotice
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(NewAppVersionNotice));

        private AppReleasesData changeLog;
        private readonly ITaskFactory taskFactory;
        private readonly ITaskSensitiveExecutorFactory taskExecutorFactory;
        private readonly INoticeFactory noticeFactory;
        /// <summary>
        /// Set by SetChangeLog. When true, a latest release that is not stable gets an extra beta
        /// warning in the message.
        /// </summary>
        private bool bleedingEdgeMode;

        public NewAppVersionNotice(IAppUpdateView view, ITaskFactory taskFactory, ITaskSensitiveExecutorFactory taskExecutorFactory, INoticeFactory noticeFactory, ISyncContext syncContext)
            : base(view, syncContext)
        {
            this.taskFactory = taskFactory;
            this.taskExecutorFactory = taskExecutorFactory;
            this.noticeFactory = noticeFactory;
        }

        public override void Show()
        {
            if (log.IsDebugEnabled)
            {
                log.Debug("Show");
            }

            StringBuilder contentBuilder = new StringBuilder();
            // The always-true predicate accepts every release, so this picks whatever
            // FindLatestReleaseThat treats as the latest among all of them, stable or not.
            AppReleaseInfo latestRelease =
                this.changeLog.FindLatestReleaseThat(x => true);
            // Formatted with the invariant culture; {1:D} applies that culture's long date pattern
            // to the release date.
            contentBuilder.AppendFormat(
                CultureInfo.InvariantCulture, "A new Maperitive version {0} has been released on {1:D}.",
                latestRelease.Version, latestRelease.ReleaseDate);
            if (!string.IsNullOrEmpty(latestRelease.InformationUrl))
            {
                contentBuilder.AppendFormat(
                    CultureInfo.InvariantCulture, " More info about this release: {0}.", latestRelease.InformationUrl);
            }
            contentBuilder.AppendLine();
            // The beta warning needs both an unstable latest release and bleeding-edge mode; a
            // stable release never gets it.
            if (!latestRelease.IsStable && this.bleedingEdgeMode)
            {
                contentBuilder.AppendLine("This is a beta release which may be unstable. If you do not want to receive notifications about beta releases, " +
                    "turn off the 'Show Beta Releases' option in the Help menu.");
            }
            contentBuilder.AppendLine("Clicking on 'Download' button will automatically download the new release. " +
                "You will be notified after the release has been downloaded.");
            contentBuilder.AppendLine();
            contentBuilder.AppendLine("Change log:");
            // Every release contributes its change entries, in the order Releases yields them,
            // each as one bulleted line.
            foreach (AppReleaseInfo release in this.changeLog.Releases)
            {
                foreach (string change in release.ChangeLog)
                {
                    contentBuilder.AppendLine(" • " + change);
                }
            }
            this.SyncContext.Post(() =>
                this.View.Show("New Maperitive Release", contentBuilder.ToString(), this.OnButtonClicked, "Download", "Remind me later"));
        }

        public void SetChangeLog(AppReleasesData changeLog, bool bleedingEdgeMode)
        {
            this.changeLog = changeLog;
            this.bleedingEdgeMode = bleedingEdgeMode;
        }

        private void OnButtonClicked(int buttonIndex)
        {
            if (buttonIndex == 0)
            {
                this.OnDownloadButtonClicked();
            }
            else
            {
                this.OnLaterButtonClicked();
            }
        }

        private void OnDownloadButtonClicked()
        {
            if (log.IsDebugEnabled)
            {
                log.Debug("OnDownloadButtonClicked");
            }
            this.View.HideView();

            IDownloadFileTask task = this.taskFactory.CreateDownloadFileTask();
            // Repeats the same latest-release lookup that Show used. new Uri throws if DownloadUrl
            // is null or malformed.
            AppReleaseInfo downloadRelease = this.changeLog.FindLatestReleaseThat(x => true);
            task.Url = new Uri(downloadRelease.DownloadUrl);
            // Called once the download succeeds, with the downloaded file name that the install
            // notice needs.
            task.DownloadSuccessfulAction = this.OnDownloadSuccessful;
            ITaskExecutor executor = this.taskExecutorFactory.CreateExecutorForTask(
                task, true);
            executor.BeginTask(task);
        }

        private void OnLaterButtonClicked()
        {
            this.View.HideView();
        }

        private void OnDownloadSuccessful(Uri downloadUrl, string downloadedFileName)
        {
            // The install notice posts its own dialog through its sync context, so this handler
            // only passes the file name and calls Show.
            IInstallNewVersionNotice notice = this.noticeFactory.CreateInstallNewVersionNotice();
            notice.InstallFileName = downloadedFileName;
            notice.Show();
        }
    }
}
