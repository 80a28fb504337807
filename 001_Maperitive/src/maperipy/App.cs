using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using Brejc.Common;
using Brejc.Common.FileSystem;
using Brejc.Common.Misc;
using Brejc.Common.Tasks;
using Brejc.DemLibrary;
using Brejc.DemLibrary.Srtm;
using Brejc.Geometry.Algorithms.MapLabeling.ContourLabeling;
using Brejc.Geometry.Rasters;
using Brejc.SpatialReferencing;
using Deska.Scripting;
using Karta;
using log4net;
using Maperitive;
using Maperitive.Processing;
using TreasureChest;

namespace maperipy {
  /// <summary>
  /// Access to the hosting application.
  /// </summary>
  [System.CodeDom.Compiler.GeneratedCodeAttribute("python", "1.0")]
  public static class App {
    static IChest chest;
    static IContoursLabelMeasurer contoursLabelMeasurer;
    static ICommandLog commandLog;
    static IMapDisplay mapDisplay;
    static IScriptExecutor scriptExecutor;
    static ITaskExecutionContext taskExecutionContext;
    static IFileSystem fileSystem;
    static IWorldFileHandler worldFileHandler;
    static ISrsTransformationService srsTransformationService;
    static IDemSourcesRegistry demSourcesRegistry;
    static ITaskFactory taskFactory;
    static ICustomSrtmSourceFactory customSrtmSourceFactory;
    static readonly ILog _log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

    /// <summary>
    /// Gets/sets the directory of the running script.
    /// </summary>
    public static string script_dir { get; set; }

    /// <summary>
    /// Gets whether the application runs on Mono.
    /// </summary>
    public static bool is_mono {
      get {
        using (var applicationInfo = Chest.Fetch<IApplicationInfo>()) {
          return applicationInfo.Instance.IsMono;
        }
      }
    }

    /// <summary>
    /// Forces garbage collection.
    /// </summary>
    public static void collect_garbage() {
      GC.Collect();
    }

    /// <summary>
    /// Writes a message to the command log.
    /// </summary>
    /// <param name="message">message to write</param>
    public static void log(string message) {
      commandLog.Write(0, TaskReportVerbosityLevel.Normal, message);
    }

    /// <summary>
    /// Refreshes the map display.
    /// </summary>
    public static void refresh_map() {
      mapDisplay.RefreshDisplay();
    }

    /// <summary>
    /// Runs a command.
    /// </summary>
    /// <param name="command_text">command to run</param>
    public static void run_command(string command_text) {
      try {
        PythonHelper.Assert(
          scriptExecutor.ExecuteCommand(command_text, TestMode ? CommandExecutionFlags.TestMode : CommandExecutionFlags.None),
          "Command '{0}' has failed.", command_text);
      }
      catch (InvalidOperationException ex) {
        _log.ErrorFormat("Command '{0}' failed: {1}", command_text, ex);
        throw;
      }
    }

    /// <summary>
    /// Runs an external program and waits for it to finish.
    /// </summary>
    /// <param name="program_exe_path">path to the program's executable</param>
    /// <param name="timeout_in_secs">timeout in seconds</param>
    /// <param name="args">program arguments</param>
    /// <returns>exit code of the program</returns>
    public static int run_program(string program_exe_path, int timeout_in_secs, IEnumerable<string> args) {
      using (var programRunner = chest.Fetch<IProgramRunner>()) {
        string workingDirectory = Path.GetDirectoryName(program_exe_path);
        string arguments = StringEx.Concat(args, x => x, " ");
        TaskExecutionContextExtensions.Write(taskExecutionContext, "Executing program: {0} {1}", program_exe_path, arguments);
        int exitCode = programRunner.Instance.RunProgram(
          program_exe_path,
          arguments,
          workingDirectory,
          TimeSpan.FromSeconds(timeout_in_secs),
          OnOutputDataReceived,
          OnErrorDataReceived);
        TaskExecutionContextExtensions.Write(taskExecutionContext, "Program finished with exit code {0}", exitCode);
        return exitCode;
      }
    }

    /// <summary>
    /// Starts an external program without waiting for it.
    /// </summary>
    /// <param name="program_exe_path">path to the program's executable</param>
    /// <param name="args">program arguments</param>
    public static void start_program(string program_exe_path, params string[] args) {
      using (var programRunner = chest.Fetch<IProgramRunner>()) {
        string workingDirectory = Path.GetDirectoryName(program_exe_path);
        string arguments = StringEx.Concat(args, x => x, " ");
        programRunner.Instance.StartProgram(program_exe_path, arguments, workingDirectory);
      }
    }

    /// <summary>
    /// Starts an external program without waiting for it.
    /// </summary>
    /// <param name="program_exe_path">path to the program's executable</param>
    /// <param name="args">program arguments</param>
    public static void start_program(string program_exe_path, IEnumerable<string> args) {
      using (var programRunner = chest.Fetch<IProgramRunner>()) {
        string workingDirectory = Path.GetDirectoryName(program_exe_path);
        string arguments = StringEx.Concat(args, x => x, " ");
        programRunner.Instance.StartProgram(program_exe_path, arguments, workingDirectory);
      }
    }

    [MaperipyDocsIgnore]
    public static bool TestMode { get; set; }

    [MaperipyDocsIgnore]
    public static IChest Chest {
      get {
        return chest;
      }
    }

    [MaperipyDocsIgnore]
    public static ITaskFactory TaskFactory {
      get {
        return taskFactory;
      }
    }

    [MaperipyDocsIgnore]
    public static IContoursLabelMeasurer ContoursLabelMeasurer {
      get {
        return contoursLabelMeasurer;
      }
    }

    [MaperipyDocsIgnore]
    public static IDemSourcesRegistry DemSourcesRegistry {
      get {
        return demSourcesRegistry;
      }
    }

    [MaperipyDocsIgnore]
    public static IFileSystem FileSystem {
      get {
        return fileSystem;
      }
    }

    [MaperipyDocsIgnore]
    public static ISrsTransformationService SrsTransformationService {
      get {
        return srsTransformationService;
      }
    }

    [MaperipyDocsIgnore]
    public static IWorldFileHandler WorldFileHandler {
      get {
        return worldFileHandler;
      }
    }

    [MaperipyDocsIgnore]
    public static ICustomSrtmSourceFactory CustomSrtmSourceFactory {
      get {
        return customSrtmSourceFactory;
      }
    }

    [MaperipyDocsIgnore]
    public static void Initialize(
      IChest chest,
      ITaskFactory taskFactory,
      ICommandLog commandLog,
      IMapDisplay mapDisplay,
      IScriptExecutor scriptExecutor,
      IFileSystem fileSystem,
      IWorldFileHandler worldFileHandler,
      IContoursLabelMeasurer contoursLabelMeasurer,
      ISrsTransformationService srsTransformationService,
      IDemSourcesRegistry demSourcesRegistry,
      ICustomSrtmSourceFactory customSrtmSourceFactory) {
      App.chest = chest;
      App.commandLog = commandLog;
      App.taskFactory = taskFactory;
      App.mapDisplay = mapDisplay;
      App.scriptExecutor = scriptExecutor;
      App.fileSystem = fileSystem;
      App.worldFileHandler = worldFileHandler;
      App.contoursLabelMeasurer = contoursLabelMeasurer;
      App.srsTransformationService = srsTransformationService;
      App.demSourcesRegistry = demSourcesRegistry;
      App.customSrtmSourceFactory = customSrtmSourceFactory;
    }

    [MaperipyDocsIgnore]
    public static void PrepareForRunningScript(ITaskExecutionContext taskExecutionContext) {
      App.taskExecutionContext = taskExecutionContext;
    }

    [MaperipyDocsIgnore]
    public static ITaskExecutionContext TaskExecutionContext {
      get {
        return taskExecutionContext;
      }
    }

    static void OnOutputDataReceived(object sender, DataReceivedEventArgs e) {
      if (e.Data != null) {
        commandLog.Write(0, TaskReportVerbosityLevel.Normal, e.Data);
      }
    }

    static void OnErrorDataReceived(object sender, DataReceivedEventArgs e) {
      if (e.Data != null) {
        commandLog.Write(0, TaskReportVerbosityLevel.Error, e.Data);
      }
    }
  }
}
