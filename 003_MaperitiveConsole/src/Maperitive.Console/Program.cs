/*
 * Entry point for the console application. It first refuses to start if another instance runs from
 * the same executable or if the application directory is not writable. It then fixes the culture,
 * configures log4net, and fills the chest. With the chest ready, it parses the arguments into
 * settings, assigns the main map and runs the application shell, whose return value becomes the
 * exit code. Any exception escaping that work is logged, reported and turned into exit code 1. The
 * console color is restored on every path inside the chest's using block.
 */
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Threading;

using Brejc.Common.FileSystem;
using Brejc.Common.Misc;
using Brejc.Misc;
using Brejc.Rdbms;

using Karta;
using Karta.Infrastructure;
using Karta.MapControlling;

using log4net;

using Maperitive.CommandLine;
using Maperitive.Services;

using TreasureChest;
using TreasureChest.Logging;

namespace Maperitive.Console
{
    public static class Program
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(Maperitive.Program));
        private static ConsoleColor defaultConsoleColor;

        public static int Main(string[] args)
        {
            // Both startup checks print their own message to standard error before the method
            // returns 1.
            if (IsInstanceAlreadyRunning())
            {
                return 1;
            }
            if (RunningFromProtectedLocation())
            {
                return 1;
            }
            // The invariant culture keeps number parsing and formatting the same on every machine.
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            Thread.CurrentThread.CurrentUICulture = CultureInfo.InvariantCulture;
            // log4net reads its configuration from the application's configuration file.
            log4net.Config.XmlConfigurator.Configure();

            SetUpParallelizationMode();

            ILogger logger = new NullLogger();
            // The current color is saved because ConsoleCommandLog changes it on every write.
            defaultConsoleColor = System.Console.ForegroundColor;
            using (Chest chest = new Chest(logger))
            {
                try
                {
                    MaperitiveConsoleChestFiller chestFiller = new MaperitiveConsoleChestFiller();
                    // The flags used here load the settings store and enable parallel rendering;
                    // they do not include PersistStore.
                    chestFiller.FillChest(chest, MaperitiveChestFlags.LoadStore | MaperitiveChestFlags.ConsoleMode | MaperitiveChestFlags.ParallelRendering);
                    LogDiagnostics(chest);
                    DeployAssemblies(chest);
                    using (var commandLineParser = chest.Fetch<ICommandLineParser>())
                    {
                        CommandLineSettings settings = commandLineParser.Instance.Parse(args);
                        // The parsed settings are added to the chest so that the shell's
                        // CommandLineSettings dependency resolves to this instance.
                        chest.AddInstance(settings);
                    }

                    IMainMapContext mainMapContext = chest.Fetch<IMainMapContext>().Instance;
                    IMap mainMap = chest.Fetch<IMap>().Instance;
                    // The main map must be assigned before the shell runs, because the shell's
                    // Configure reads it.
                    mainMapContext.AssignMainMap(mainMap);

                    using (var shellLease = chest.Fetch<IApplicationShell>())
                    {
                        int quitCode = shellLease.Instance.Run();
                        log.Info("Application shell has finished its work.");
                        return quitCode;
                    }
                }
                catch (Exception ex)
                {
                    // Reporting goes through the chest's IErrorReporter. If fetching or calling it
                    // throws, the inner catch writes the exception directly to standard error.
                    log.Fatal(ex);
                    try
                    {
                        using (var errorReporterLease = chest.Fetch<IErrorReporter>())
                        {
                            errorReporterLease.Instance.ReportError(ex);

                        }
                    }
                    catch (Exception)
                    {
                        System.Console.Error.WriteLine(ex.ToString());
                    }
                    return 1;
                }
                finally
                {
                    // Runs on both the return path and the error path, undoing color changes made
                    // during the run.
                    System.Console.ForegroundColor = defaultConsoleColor;
                }
            }
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private static bool IsInstanceAlreadyRunning()
        {
            ApplicationInfo appInfo = new ApplicationInfo();
            if (appInfo.IsMono)
            {
                return false;
            }
            // The path is compared case-insensitively with each process's main module file name.
            var executableFile = appInfo.GetAppDirectoryPath("maperitive.console.exe");
            var processCounter = 0;
            foreach (var process in Process.GetProcesses())
            {
                string fileName;
                try
                {
                    fileName = process.MainModule.FileName;
                }
                catch (Exception)
                {
                    // Processes whose main module cannot be read are skipped rather than counted.
                    continue;
                }
                if (String.Compare(fileName, executableFile, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    processCounter++;
                }
                // The current process matches its own path, so a count above one means at least
                // one other instance is running from the same location.
                if (processCounter > 1)
                {
                    System.Console.Error.WriteLine("An instance of Maperitive is already running. If you want to run multiple instances, you have to copy Maperitive files to another location and run it from there. Sorry.");
                    return true;
                }
            }
            return false;
        }

        private static bool RunningFromProtectedLocation()
        {
            ApplicationInfo appInfo = new ApplicationInfo();
            var testFile = appInfo.GetAppDirectoryPath("test.txt");
            try
            {
                // A file is created and then deleted to test write access. Only
                // UnauthorizedAccessException marks the location as protected.
                using (var fs = File.Open(testFile, FileMode.Create, FileAccess.Write))
                {
                }
                File.Delete(testFile);
            }
            catch (UnauthorizedAccessException)
            {
                System.Console.Error.WriteLine("You are trying to run Maperitive from a protected system directory (like \"Program Files\"). This will not work - Maperitive needs read/write access to its directory. You have to move it somewhere else on the disk. Sorry.");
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
            using (var applicationInfoLease = chest.Fetch<IApplicationInfo>())
            {
                string appRoot = applicationInfoLease.Instance.AppRootDirectory;
                // Deploys the SQLite assembly from the application's lib directory into the
                // application root.
                SqliteHelper.DeployAssembly(applicationInfoLease.Instance.GetAppDirectoryPath("lib"), appRoot);
            }
        }

        [SuppressMessage("Microsoft.Performance", "CA1804:RemoveUnusedLocals", MessageId = "appDiagReport")]
        private static void LogDiagnostics(Chest chest)
        {
            // The diagnostics snapshot is built only when debug logging is enabled.
            if (log.IsDebugEnabled)
            {
                using (var appDiagnosticsFactoryLease = chest.Fetch<IAppDiagnosticsFactory>())
                {
                    using (FactoryLease<IAppDiagnostics> diagnosticsLease = new FactoryLease<IAppDiagnostics>(appDiagnosticsFactoryLease.Instance.CreateAppDiagnostics(), appDiagnosticsFactoryLease.Instance))
                    {
                        AppDiagnosticsReport appDiagReport = diagnosticsLease.Obj.CreateSnapshotReport();
                        log.DebugFormat("Startup diagnostics: {0}", appDiagReport);
                    }
                }
            }
        }
    }
}
