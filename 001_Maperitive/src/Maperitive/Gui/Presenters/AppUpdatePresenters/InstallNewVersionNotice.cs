/*
 * Tells the user that a downloaded update is ready and, on confirmation, hands the installer file
 * to the update launcher. Show builds the message and posts the dialog through the sync context,
 * and the dialog reports back through OnButtonClicked. InstallFileName must be set before Install
 * is clicked, because it goes straight to LaunchUpdate.
 */
using System.Diagnostics.CodeAnalysis;
using System.Text;
using Maperitive.CommandLine;
using Maperitive.Updating;
using Deska.Infrastructure;
using Maperitive.Gui.Views;

namespace Maperitive.Gui.Presenters.AppUpdatePresenters
{
    [SuppressMessage("Microsoft.Design", "CA1063:ImplementIDisposableCorrectly")]
    public class InstallNewVersionNotice : AppUpdateNoticeBase, IInstallNewVersionNotice
    {
        private readonly CommandLineSettings cmdLineSettings;
        private readonly IAppUpdateLauncher appUpdateLauncher;

        public InstallNewVersionNotice(IAppUpdateView view, CommandLineSettings cmdLineSettings, IAppUpdateLauncher appUpdateLauncher, ISyncContext syncContext)
            : base(view, syncContext)
        {
            this.cmdLineSettings = cmdLineSettings;
            this.appUpdateLauncher = appUpdateLauncher;
        }

        public string InstallFileName { get; set; }

        public override void Show()
        {
            StringBuilder content = new StringBuilder();
            content.Append("The new version of Maperitive has been downloaded and is ready for install. ");
            content.Append("Click on the Install button when you are ready. ");
            content.Append("During installation Maperitive will automatically close itself");
            // The restart wording comes from the same check that later sets the relaunch flag, so
            // the message and the actual behaviour agree.
            if (this.WillBeRestartedAfterUpdate)
            {
                content.Append(" and restart (but please give it some time).");
            }
            else
            {
                content.Append(". Since you are running a custom script, Maperitive will not auto-restart after the update.");
            }

            // The text is fully built here, and only the View.Show call goes through the sync
            // context's Post.
            this.SyncContext.Post(() =>
                this.View.Show("New Release Downloaded", content.ToString(), this.OnButtonClicked, "Install", "Cancel"));
        }

        public void OnButtonClicked(int buttonIndex)
        {
            // Index 0 is the first button label given to View.Show ("Install"); any other index
            // cancels.
            if (buttonIndex == 0)
            {
                this.OnInstallButtonClicked();
            }
            else
            {
                this.OnCancelButtonClicked();
            }
        }

        private bool WillBeRestartedAfterUpdate
        {
            // This is true only when no scripts were given on the command line. With one or more
            // scripts, the update does not relaunch the app.
            get { return this.cmdLineSettings.Scripts.Count <= 0; }
        }

        private void OnInstallButtonClicked()
        {
            this.View.HideView();
            bool relaunchAfterUpdate = this.WillBeRestartedAfterUpdate;
            this.appUpdateLauncher.LaunchUpdate(this.InstallFileName, relaunchAfterUpdate);
        }

        private void OnCancelButtonClicked()
        {
            this.View.HideView();
        }
    }
}
