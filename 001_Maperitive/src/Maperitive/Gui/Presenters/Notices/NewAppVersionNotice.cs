/*
 * Tells the user a new version exists and, on Download, fetches it and passes the file on to the
 * install notice. VersionInfo must be set before Show, because Show reads its Version and the
 * download handler reads its UpdateLocation. The click handler configures the injected
 * DownloadFileTask with the URL and a success callback, then starts it through an executor from
 * the factory. OnDownloadSuccessful stores the downloaded file name in the install notice and
 * shows that notice.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Brejc.Common.Tasks;
using log4net;
using Maperitive.Gui.Views.Notices;
using Maperitive.Processing;
using Maperitive.Processing.Tasks;
using Maperitive.Services;

namespace Maperitive.Gui.Presenters.Notices
{
	/// <summary>
	/// Notice to download new Maperitive version. Shown when the update is found.
	/// </summary>
	[SuppressMessage("Microsoft.Design", "CA1063:ImplementIDisposableCorrectly")]
	public class NewAppVersionNotice : NoticeBase<INewAppVersionNoticeView>, INewAppVersionNotice
	{
		private static readonly ILog log = LogManager.GetLogger(typeof(NewAppVersionNotice));
		private readonly DownloadFileTask downloadFileTask;
		private readonly ITaskSensitiveExecutorFactory taskExecutorFactory;
		private AppVersionInfo versionInfo;
		private readonly IInstallNewVersionNotice installNewVersionNotice;

		public NewAppVersionNotice(INewAppVersionNoticeView view, DownloadFileTask downloadFileTask, ITaskSensitiveExecutorFactory taskExecutorFactory, IInstallNewVersionNotice installNewVersionNotice) : base(view)
		{
			this.downloadFileTask = downloadFileTask;
			this.taskExecutorFactory = taskExecutorFactory;
			this.installNewVersionNotice = installNewVersionNotice;
		}

		public AppVersionInfo VersionInfo
		{
			get
			{
				return this.versionInfo;
			}
			set
			{
				this.versionInfo = value;
			}
		}		
		
		// show the notice
		public override void Show()
		{
			if (log.IsDebugEnabled)
			{
				log.Debug("Show");
			}
			this.SubscribeToCloseButtonClickedEvent();
			this.View.DownloadButtonClicked += this.OnDownloadButtonClicked;
			this.View.SetMessage("A new version of Maperitive is out ({0}).", this.versionInfo.Version);
			this.View.ShowNotice("NewAppVersion");
		}

		private void OnDownloadButtonClicked(object sender, EventArgs e)
		{
			this.View.HideNotice();
			// Download update
			this.downloadFileTask.Url = new Uri(this.versionInfo.UpdateLocation);
			// These values are set on the same injected task instance on every click.
			this.downloadFileTask.DownloadSuccessfulAction = this.OnDownloadSuccessful;
			ITaskExecutor executor = this.taskExecutorFactory.CreateExecutorForTask(this.downloadFileTask, true);
			executor.BeginTask(this.downloadFileTask);
		}

		private void OnDownloadSuccessful(Uri downloadUrl, string downloadedFileName)
		{
			// Set before Show, because the install handler unzips this file.
			this.installNewVersionNotice.InstallFileName = downloadedFileName;
			this.installNewVersionNotice.Show();
		}
	}
}
