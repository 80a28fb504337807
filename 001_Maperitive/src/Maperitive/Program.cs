/*
 * Starts the desktop application. It exits early if, outside Mono, another process runs from the
 * same executable path, or if the application folder can't be written to. It then sets the
 * invariant culture, logging and parallel mode, builds the chest, parses the command line and runs
 * the application shell. Any exception after the chest is built is logged and reported through the
 * chest's error reporter, and if that fails, through a reporter that needs no chest.
 */
namespace Maperitive
{
    using System;
    using System.Diagnostics;
    using System.Globalization;
    using System.Windows.Forms;
    using Brejc.Common.FileSystem;
    using Brejc.Misc;
    using Brejc.Rdbms;
    using Karta;
    using Maperitive.CommandLine;
    using Maperitive.Services;
    using TreasureChest;
    using System.Threading;
    using System.IO;
    using TreasureChest.Logging;
    using Karta.Infrastructure;
    using log4net.Config;

    /// <summary>
    /// Application's entry point.
    /// </summary>
    public static class Program
    {
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(typeof(Program));

        /// <summary>
        /// The application's main entry point.
        /// </summary>
        /// <param name="args">Command line arguments.</param>
        [STAThread]
        public static void Main(string[] args)
        {
            if (IsInstanceAlreadyRunning())
            {
                return;
            }

            if (RunningFromProtectedLocation())
            {
                return;
            }

            // Setting the invariant culture on the main thread keeps number and date formatting
            // independent of the user's locale.
            Thread.CurrentThread.Name = "Main";
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            Thread.CurrentThread.CurrentUICulture = CultureInfo.InvariantCulture;

            // Reads the log4net configuration from the application configuration before anything
            // is logged.
            XmlConfigurator.Configure();
            
            // Parallel processing is switched on through ParallelWrapper before the chest is
            // built.
            SetUpParallelizationMode();

            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            ILogger chestDiagnostics = new NullLogger();
            // The chest is disposed when Main ends, including after an error has been reported.
            using (Chest chest = new Chest(chestDiagnostics))
            {
                try
                {
                    var chestFiller = new MaperitiveChestFiller();
                    chestFiller.FillChest(chest, MaperitiveChestFlags.Production);
                    // Logging the diagnostics and deploying the assemblies both need the filled
                    // chest, so they run after FillChest.
                    LogDiagnostics(chest);
                    DeployAssemblies(chest);

                    bool mustExit;
                    using (var lease = chest.Fetch<ICommandLineParser>())
                    {
                        var commandLineSettings = lease.Instance.Parse(args);
                        // The parsed settings are added to the chest as an instance before
                        // anything resolves them. A parse error shows a message box and skips the
                        // shell.
                        chest.AddInstance<CommandLineSettings>(commandLineSettings);

                        mustExit = commandLineSettings.Error != null;

                        if (mustExit)
                        {
                            MessageBox.Show(commandLineSettings.Error.Message, "Maperitive Command Line Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }
                    }

                    if (!mustExit)
                    {
                        // The main map is assigned to the main map context before the shell runs.
                        var context = chest.Fetch<Karta.MapControlling.IMainMapContext>().Instance;
                        var map = chest.Fetch<IMap>().Instance;
                        context.AssignMainMap(map);
                        using (var lease = chest.Fetch<IApplicationShell>())
                        {
                            lease.Instance.Run();
                        }

                        log.Info("Application shell has finished its work.");
                    }
                }
                catch (Exception ex)
                {
                    log.Fatal(ex);
                    // If fetching or using the chest's reporter throws, ErrorReporterWithoutChest
                    // reports the original exception instead.
                    try
                    {
                        using (var lease = chest.Fetch<IErrorReporter>())
                        {
                            lease.Instance.ReportError(ex);
                        }
                    }
                    catch (Exception)
                    {
                        var reporter = new ErrorReporterWithoutChest();
                        reporter.ReportError(ex);
                    }
                }
            }
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private static bool IsInstanceAlreadyRunning()
        {
            var appInfo = new ApplicationInfo();

            // On Mono the check is skipped and startup continues.
            if (appInfo.IsMono)
            {
                return false;
            }

            var path = appInfo.GetAppDirectoryPath("maperitive.exe");
            int numOfOccasions = 0;
            // Each Process is disposed by the using block, and processes whose main module can't
            // be read are skipped.
            foreach (var process in Process.GetProcesses())
            using (process)
            {
                string modulePath;
                try
                {
                    // This may throw an exception for 32 vs 64-bit processes owned by other users... Who should we care at this moment?
                    modulePath = process.MainModule.FileName;
                }
                catch (Exception)
                {
                    continue;
                }

                // Paths are compared ignoring case. The current process counts once itself, so a
                // count of 2 means another copy is running from the same path.
                if (String.Compare(modulePath, path, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    numOfOccasions++;
                }

                if (numOfOccasions > 1)
                {
                    MessageBox.Show("An instance of Maperitive is already running. If you want to run multiple instances, you have to copy Maperitive files to another location and run it from there. Sorry.", "Maperitive Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return true;
                }
            }

            return false;
        }

        private static bool RunningFromProtectedLocation()
        {
            var appInfo = new ApplicationInfo();
            // Writability is checked by creating and then deleting test.txt in the application
            // folder. Only an UnauthorizedAccessException is treated as a protected location.
            string path = appInfo.GetAppDirectoryPath("test.txt");
            try
            {
                using (FileStream fs = File.Open(path, FileMode.Create, FileAccess.Write))
                {
                }

                File.Delete(path);
            }
            catch (UnauthorizedAccessException)
            {
                MessageBox.Show("You are trying to run Maperitive from a protected system directory (like \"Program Files\"). This will not work - Maperitive needs read/write access to its directory. You have to move it somewhere else on the disk. Sorry.", "Maperitive Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return true;
            }

            return false;
        }

        private static void SetUpParallelizationMode()
        {
            ParallelWrapper.SetParallelProcessingMode(true);
        }

        private static void DeployAssemblies(Chest chest)
        {
            using (var lease = chest.Fetch<IApplicationInfo>())
            {
                var startupDirectory = lease.Instance.AppRootDirectory;
                // Passes the lib subfolder and the application root directory to SqliteHelper.
                SqliteHelper.DeployAssembly(lease.Instance.GetAppDirectoryPath("lib"), startupDirectory);
            }
        }

        private static void LogDiagnostics(Chest chest)
        {
            // The snapshot report is built only when debug logging is enabled. The diagnostics
            // object is wrapped in a lease together with its factory and disposed at the end of
            // the block.
            if (log.IsDebugEnabled)
            {
                using (var lease = chest.Fetch<IAppDiagnosticsFactory>())
                {
                    using (var diag = new Brejc.Common.Misc.FactoryLease<IAppDiagnostics>(lease.Instance.CreateAppDiagnostics(), lease.Instance))
                    {
                        var report = diag.Obj.CreateSnapshotReport();
                        log.DebugFormat("Startup diagnostics: {0}", report);
                    }
                }
            }
        }
    }
}
