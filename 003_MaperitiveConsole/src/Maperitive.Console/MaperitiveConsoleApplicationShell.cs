/*
 * Drives a console run from start to exit code. Run prints a banner, then checks the parsed
 * command line, which may end the run with help text. Next it sizes and centers the virtual map
 * view. It then builds a single TaskSequence: the optional default script first, then each
 * command-line script preceded by a message task. Finally it executes the sequence through the
 * console executor on this thread. Parse and execution failures become exit code 1 with an error
 * beep. Success gives exit code 0 with an OK beep.
 */
using System;
using System.IO;

using Brejc.Cartography;
using Brejc.Common.Commands;
using Brejc.Common.FileSystem;
using Brejc.Common.Tasks;
using Brejc.Geometry;
using Brejc.MapProjections;

using Deska.Scripting;

using Karta;
using Karta.MapControlling;

using Maperitive.CommandLine;
using Maperitive.Commands;
using Maperitive.Processing;
using Maperitive.Processing.Tasks;
using Maperitive.Services;

namespace Maperitive.Console
{
    public class MaperitiveConsoleApplicationShell : IApplicationShell
    {
        private readonly IApplicationInfo applicationInfo;
        private readonly IFileSystem fileSystem;
        private readonly CommandLineSettings commandLineSettings;
        private readonly ICommandLineHelp commandLineHelp;
        private readonly IMainMapContext mainMapContext;
        private readonly ITaskFactory taskFactory;
        private readonly ITaskSensitiveExecutorFactory taskSensitiveExecutorFactory;
        private readonly IDispatchingTaskExecutionContext dispatchingTaskExecutionContext;
        private readonly ConsoleTaskExecutionContext taskExecutionContext;
        private readonly IBeeper beeper;

        public MaperitiveConsoleApplicationShell(IApplicationInfo applicationInfo, IFileSystem fileSystem, CommandLineSettings commandLineSettings,
            ICommandLineHelp commandLineHelp, IMainMapContext mainMapContext, ITaskFactory taskFactory, ITaskSensitiveExecutorFactory taskSensitiveExecutorFactory,
            IDispatchingTaskExecutionContext dispatchingTaskExecutionContext, ConsoleTaskExecutionContext taskExecutionContext, IBeeper beeper)
        {
            this.applicationInfo = applicationInfo;
            this.fileSystem = fileSystem;
            this.commandLineSettings = commandLineSettings;
            this.commandLineHelp = commandLineHelp;
            this.mainMapContext = mainMapContext;
            this.taskFactory = taskFactory;
            this.taskSensitiveExecutorFactory = taskSensitiveExecutorFactory;
            this.dispatchingTaskExecutionContext = dispatchingTaskExecutionContext;
            this.taskExecutionContext = taskExecutionContext;
            this.beeper = beeper;
        }

        #region IApplicationShell

        public bool ConsoleMode
        {
            get
            {
                return true;
            }
        }

        public int Run()
        {
            PrintBanner();

            // A non-null value means the run ends here; nothing is configured or executed.
            int? quitCode = CheckCommandLineArgs();
            if (quitCode != null)
            {
                return quitCode.Value;
            }
            Configure();

            TaskSequence tasksToRun = new TaskSequence();
            // RunDefaultScript is compared with true, so an unset (null) value skips the default
            // script.
            if (commandLineSettings.RunDefaultScript == true)
            {
                AddDefaultScriptToTasks(tasksToRun);
            }
            AddScriptsToTasks(tasksToRun);
            return RunScripts(tasksToRun);
        }

        #endregion

        private void PrintBanner()
        {
            System.Console.Out.WriteLine(string.Empty);
            System.Console.Out.WriteLine("Maperitive.Console v{0} by Alex Sample", applicationInfo.AppVersionString);
            System.Console.Out.WriteLine("http://maps.example");
            System.Console.Out.WriteLine(string.Empty);
        }

        /// <summary>
        /// Checks command line arguments. Returns exit code, if the program should exit immediately.
        /// If program should start, it returns null.
        /// </summary>
        private int? CheckCommandLineArgs()
        {
            bool isError = commandLineSettings.Error != null;
            // Help is shown for a parse error, for an explicit help option, or when no script was
            // given. Only the error case returns 1: running with no arguments prints help and
            // returns 0.
            if (isError || commandLineSettings.ShowHelp == true || commandLineSettings.Scripts.Count == 0)
            {
                string helpText = commandLineHelp.GetCommandLineHelp("Maperitive.Console", commandLineSettings.Error);
                System.Console.Out.Write(helpText);
                if (isError)
                {
                    return 1;
                }
                else
                {
                    return 0;
                }
            }
            return null;
        }

        private void Configure()
        {
            // Width and height each fall back to 1000 pixels independently when not given.
            int viewWidth = commandLineSettings.ViewWidth ?? 1000;
            int viewHeight = commandLineSettings.ViewHeight ?? 1000;

            // The cast below requires the projection's viewport to be a VirtualMapViewport; the
            // chest filler registers one at 100x100, and this resize replaces that size.
            IMapProjectionSystem mapProjection = mainMapContext.MainMap.MapProjection;

            ((VirtualMapViewport)mapProjection.Viewport).Resize(viewWidth, viewHeight);
            IMapNavigator navigator = mapProjection.CreateNavigator();
            // The map always starts at this fixed point with the fixed second argument 14; scripts
            // are expected to move it.
            navigator.CenterMapOnPoint(new PointD2(15.5932, 46.5172), 14);
            
            System.Console.Out.WriteLine("Setting the map view size to {0}x{1} pixels.", viewWidth, viewHeight);
            System.Console.Out.WriteLine("Centering map on Maribor, Slovenia. Don't forget to move the map or set the geometry/print boundaries as needed");
        }

        private void AddDefaultScriptToTasks(TaskSequence tasksToRun)
        {
            // The default script is looked up in the application's Scripts directory; it is added
            // before any user script, so it runs first.
            var defScriptFileName = Path.Combine(applicationInfo.GetAppDirectoryPath("Scripts"), "default.mscript");
            var defScript = new FileScript(defScriptFileName, fileSystem);
            IRunScriptTask defScriptTask = taskFactory.CreateRunScriptTask(true);
            defScriptTask.Script = defScript;
            tasksToRun.AddTask(defScriptTask);
        }

        private void AddScriptsToTasks(TaskSequence tasksToRun)
        {
            foreach (var scriptFile in commandLineSettings.Scripts)
            {
                // Each script name is resolved through GetAppDirectoryPath before it is used.
                var fullScriptFileName = applicationInfo.GetAppDirectoryPath(scriptFile);
                // This message task runs just before its script, so the output shows which file is
                // executing.
                tasksToRun.AddTask(new CustomTask(TaskType.UserInterfaceInteractive, null, false, c => c.Write("Running the script '{0}'...", fullScriptFileName)));
                ITask taskToRun;
                // The extension test ignores case: "map.PY" runs as Python, while any other
                // extension, or none, runs as a Maperitive script.
                if (string.Compare(Path.GetExtension(fullScriptFileName), ".py", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    var runPythonTask = taskFactory.CreateRunPythonScriptTask();
                    runPythonTask.ScriptFileName = fullScriptFileName;
                    taskToRun = runPythonTask;
                }
                else
                {
                    var script = new FileScript(fullScriptFileName, fileSystem);
                    var runTask = taskFactory.CreateRunScriptTask(true);
                    runTask.Script = script;
                    taskToRun = runTask;
                }
                tasksToRun.AddTask(taskToRun);
            }
        }

        private int RunScripts(TaskSequence tasksToRun)
        {
            // The console context is registered for the current thread so that tasks dispatching
            // through the shared context reach it; this must happen before execution starts.
            dispatchingTaskExecutionContext.RegisterContextForThisThread(taskExecutionContext);
            bool headlessMode = true;
            // With headlessMode true, the factory returns the inline executor for the sequence
            // unless the sequence requires user input or is a background task.
            var executor = taskSensitiveExecutorFactory.CreateExecutorForTask(tasksToRun, headlessMode);
            try
            {
                // The executor is inline, so BeginTask runs the whole sequence before returning.
                // Exceptions other than the two caught here propagate to Program.Main, which also
                // exits with 1.
                executor.BeginTask(tasksToRun);
            }
            catch (CommandParsingException ex)
            {
                Beep(false);
                // An empty message is not logged; "Failed" is always logged after it.
                if (!string.IsNullOrEmpty(ex.Message))
                {
                    taskExecutionContext.LogError(ex.Message);
                }
                taskExecutionContext.LogError("Failed");
                return 1;
            }
            catch (CommandExecutionException ex)
            {
                Beep(false);
                if (!string.IsNullOrEmpty(ex.Message))
                {
                    taskExecutionContext.LogError(ex.Message);
                }
                taskExecutionContext.LogError("Failed");
                return 1;
            }
            // Reached only when the sequence completes without throwing.
            Beep(true);
            taskExecutionContext.Write("Finished successfully");
            return 0;
        }

        private void Beep(bool successful)
        {
            beeper.Beep(successful ? MessageBeepType.Ok : MessageBeepType.Error);
        }
    }
}
