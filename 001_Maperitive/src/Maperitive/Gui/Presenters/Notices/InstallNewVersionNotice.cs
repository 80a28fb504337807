/*
 * Shows the notice that a downloaded update is ready and, when the user clicks Install, hands over
 * to a separate updater program and exits. InstallFileName must be set before Show, because the
 * click handler unzips that file into a new temporary directory and then starts the
 * Maperitive.Bootstrapper.exe inside it. The updater receives a wait in seconds, the application
 * root directory and the path of Maperitive.exe. Under Mono the updater path goes first and the
 * mono runtime is launched instead. The main view is told to exit right after the updater is
 * started.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Text;
using Brejc.Common.FileSystem;
using Brejc.Common.Misc;
using Maperitive.Gui.Views;
using Maperitive.Gui.Views.Notices;
using Maperitive.Services;

namespace Maperitive.Gui.Presenters.Notices
{
	[SuppressMessage("Microsoft.Design", "CA1063:ImplementIDisposableCorrectly")]
	public class InstallNewVersionNotice : NoticeBase<IInstallNewVersionNoticeView>, IInstallNewVersionNotice
	{
		private readonly IApplicationInfo applicationInfo;
		private readonly ITemporaryFileStorage temporaryFileStorage;
		private readonly IProgramRunner programRunner;
		/// <summary>
		/// Passed as whole seconds, so the default of 10 seconds becomes the argument '10'.
		/// </summary>
		private TimeSpan waitBeforeUpdating = TimeSpan.FromSeconds(10);
		private readonly IMaperitiveMainView mainView;
		private IZipper zipper;
		public InstallNewVersionNotice(IInstallNewVersionNoticeView view, IApplicationInfo applicationInfo, ITemporaryFileStorage temporaryFileStorage, IZipper zipper, IProgramRunner programRunner, IMaperitiveMainView mainView) : base(view)
		{
			this.applicationInfo = applicationInfo;
			this.temporaryFileStorage = temporaryFileStorage;
			this.zipper = zipper;
			this.programRunner = programRunner;
			this.mainView = mainView;
		}

		public string InstallFileName { get; set; }

		public override void Show()
		{
			this.SubscribeToCloseButtonClickedEvent();
			this.View.InstallButtonClicked += OnInstallButtonClicked;
			this.View.SetMessage("The new version of Maperitive has been downloaded. Click on the Install button (the application will restart automatically, but please give it some time).");
			this.View.ShowNotice("InstallNewVersion");
		}

		private void OnInstallButtonClicked(object sender, EventArgs e)
		{
			this.View.HideNotice();
			string updateDir = this.temporaryFileStorage.CreateTempDirectory("update");
			// The path is built before unzipping, and the archive must place the updater at its
			// root for this path to exist.
			string updater = Path.Combine(updateDir, "Maperitive.Bootstrapper.exe");
			this.zipper.Unzip(this.InstallFileName, updateDir);
			StringBuilder sb = new StringBuilder();
			if (this.applicationInfo.IsMono)
			{
				// Under Mono the quoted updater path becomes mono's first argument, followed by
				// the same wait, root directory and executable path.
				sb.AppendFormat("\"{0}\" ", updater);
			}
			sb.AppendFormat(CultureInfo.InvariantCulture, "{0} \"{1}\" \"{2}\"", (int)waitBeforeUpdating.TotalSeconds, this.applicationInfo.AppRootDirectory, this.applicationInfo.GetAppDirectoryPath("Maperitive.exe"));
			if (this.applicationInfo.IsMono)
			{
				this.programRunner.RunProgram("mono", sb.ToString(), Path.GetDirectoryName(updater));
			}
			else
			{
				this.programRunner.RunProgram(updater, sb.ToString(), Path.GetDirectoryName(updater));
			}
			this.mainView.ExitApplication();
		}
	}
}
