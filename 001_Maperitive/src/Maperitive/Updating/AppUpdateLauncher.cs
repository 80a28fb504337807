// Installs a downloaded release: unpacks it, starts its Maperitive.Bootstrapper (v1 protocol) and closes Maperitive.
using System.Globalization;
using System.IO;
using System.Text;
using Brejc.Common.FileSystem;
using Brejc.Common.Misc;
using Maperitive.Gui.Views;
using Maperitive.Services;

namespace Maperitive.Updating
{
    public interface IAppUpdateLauncher
    {
        void LaunchUpdate(string installFileName, bool relaunchAfterUpdate);
    }

    public class AppUpdateLauncher : IAppUpdateLauncher
    {
        private readonly IApplicationInfo applicationInfo;
        private readonly ITemporaryFileStorage temporaryFileStorage;
        private readonly IZipper zipper;
        private readonly IProgramRunner programRunner;
        private readonly IMaperitiveMainView mainView;

        public AppUpdateLauncher(IApplicationInfo applicationInfo, ITemporaryFileStorage temporaryFileStorage, IZipper zipper, IProgramRunner programRunner, IMaperitiveMainView mainView)
        {
            this.applicationInfo = applicationInfo;
            this.temporaryFileStorage = temporaryFileStorage;
            this.zipper = zipper;
            this.programRunner = programRunner;
            this.mainView = mainView;
        }

        /// <summary>
        /// The steps run in a fixed order. The archive is unpacked into a fresh temporary folder,
        /// then the bootstrapper's command line is built. The bootstrapper is started with that
        /// folder as its working directory, and only then is the main view asked to exit.
        /// </summary>
        public void LaunchUpdate(string installFileName, bool relaunchAfterUpdate)
        {
            string updateDir = this.temporaryFileStorage.CreateTempDirectory("update");
            this.zipper.Unzip(installFileName, updateDir);
            string updater = Path.Combine(updateDir, "Maperitive.Bootstrapper.exe");

            StringBuilder args = new StringBuilder();
            // Under Mono the program started is mono itself, so the quoted bootstrapper path has
            // to come first in the argument list.
            if (this.applicationInfo.IsMono)
            {
                args.AppendFormat(CultureInfo.InvariantCulture, "\"{0}\" ", updater);
            }

            // Example on Windows with relaunch: the program is the Maperitive.Bootstrapper.exe in
            // the update folder, with the arguments v1 "<app root>" "<path GetAppDirectoryPath
            // gives for Maperitive.exe>" -r. The quotes keep paths with spaces as single
            // arguments.
            args.AppendFormat(
                CultureInfo.InvariantCulture,
                "v1 \"{0}\" \"{1}\"",
                this.applicationInfo.AppRootDirectory,
                this.applicationInfo.GetAppDirectoryPath("Maperitive.exe"));
            if (relaunchAfterUpdate)
            {
                args.Append(" -r");
            }

            this.programRunner.RunProgram(this.applicationInfo.IsMono ? "mono" : updater, args.ToString(), updateDir);
            this.mainView.ExitApplication();
        }
    }
}
