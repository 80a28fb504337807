/*
 * Connects the command prompt view to the script executor, the command history and alias
 * autocompletion, and queues the startup scripts requested on the command line. The constructor
 * attaches handlers to the view's events. ConsumeSettings loads the saved command history into the
 * memory controller, and PersistSettings writes the controller's list back under the same key, so
 * history carries over between sessions. AfterBuild builds one TaskSequence and hands it to the
 * scheduler. The sequence holds the default script or a ruleset command, then each command-line
 * script, then an exit command or a READY message. An entered command is stored in history before
 * it is executed.
 */
using System;
using System.Reflection;

namespace Maperitive.Gui.Presenters
{
	using System.Collections.Generic;
	using System.Diagnostics.CodeAnalysis;
	using System.IO;
	using Brejc.Common.Commands;
	using Brejc.Common.FileSystem;
	using Brejc.Common.Props;
	using Brejc.Common.Props.PropertyTypes;
	using Brejc.Common.Tasks;
	using Deska.EventHandling;
	using Deska.Mvp;
	using Deska.Scripting;
	using log4net;
	using Maperitive.CommandLine;
	using Maperitive.Commands;
	using Maperitive.Gui.Models;
	using Maperitive.Gui.Services;
	using Maperitive.Gui.Views;
	using Maperitive.Processing;
	using Maperitive.Processing.Tasks;

	/// <summary>
	/// The presenter for the map commander view.
	/// </summary>
	public class CommanderPresenter : DockablePresenterBase<ICommanderView>
	{
		public const string StoreKeyPrefix = "Commander.";

		private readonly ICommandMemoryController commandMemoryController;

		private readonly IApplicationInfo applicationInfo;
		private readonly ITaskScheduler taskScheduler;
		private readonly IScriptExecutor scriptExecutor;
		private readonly IFileSystem fileSystem;
		private readonly ITaskFactory taskFactory;
		private readonly CommandLineSettings commandLineSettings;
		private readonly IUserSettings userSettings;
		private readonly ICommandParser commandParser;
		private readonly ICommandLog commandLog;
		private readonly IMaperitiveMainView mainView;

		/// <summary>
		/// Settings key for the command history, registered as a hidden string list in
		/// ConsumeSettings and written in PersistSettings.
		/// </summary>
		private const string SettingCommandHistory = "user.command-history";
		private static readonly ILog log = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);

		/// <summary>
		/// Constructs a new command runner presenter.
		/// </summary>
		/// <param name="view">The view of the presenter.</param>
		/// <param name="commandLog">
		/// The command log to echo the results of commands to.
		/// </param>
		/// <param name="commandMemoryController">
		/// The command memory controller.
		/// </param>
		/// <param name="applicationInfo">The application infor service.</param>
		/// <param name="mainView">The main view.</param>
		/// <param name="taskScheduler">The service for running background tasks.</param>
		/// <param name="scriptExecutor">The script runner service.</param>
		/// <param name="commandParser">The command parser.</param>
		/// <param name="fileSystem">The file system.</param>
		/// <param name="taskFactory">The task factory.</param>
		/// <param name="commandLineSettings">The command line settings.</param>
		/// <param name="userSettings">The user settings.</param>
		[SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
		public CommanderPresenter(
			ICommanderView view,
			IMaperitiveMainView mainView,
			ICommandParser commandParser,
			ICommandLog commandLog,
			ICommandMemoryController commandMemoryController,
			IApplicationInfo applicationInfo,
			ITaskScheduler taskScheduler,
			IScriptExecutor scriptExecutor,
			IFileSystem fileSystem,
			ITaskFactory taskFactory,
			CommandLineSettings commandLineSettings,
			IUserSettings userSettings) : base(view)
		{
			this.mainView = mainView;
			this.commandParser = commandParser;
			this.commandLog = commandLog;
			this.commandMemoryController = commandMemoryController;
			this.applicationInfo = applicationInfo;
			this.taskScheduler = taskScheduler;
			this.scriptExecutor = scriptExecutor;
			this.fileSystem = fileSystem;
			this.taskFactory = taskFactory;
			this.commandLineSettings = commandLineSettings;
			this.userSettings = userSettings;

			// These handlers are attached once, here, so every prompt interaction for the
			// presenter's lifetime goes through the methods below.
			View.CommandEntered += this.OnCommandEntered;
			View.CommandClear += this.OnCommandClear;
			View.CommandTextTyped += this.OnCommandTextTyped;
			View.CommandMemoryMoveToPrevious += this.OnCommandMemoryMoveToPrevious;
			View.CommandMemoryMoveToNext += this.OnCommandMemoryMoveToNext;
			View.PromptFocused += this.OnPromptFocused;
			View.PromptLostFocus += this.OnPromptLostFocus;
		}

		public override void ConsumeSettings(PropertiesSchemaBuilder schemaBuilder, IUserSettings settings)
		{
			base.ConsumeSettings(schemaBuilder, settings);
			// The history key is registered with an empty string array as its default value and is
			// hidden from the settings listing.
			schemaBuilder
				.AddOfType<StringListTypeHandler>(SettingCommandHistory, new string[0])
				.Hidden
				.Finish();
			// This read comes after the key is registered above, so Get looks up a key that the
			// schema already knows.
			commandMemoryController.Fill(settings.Get<IEnumerable<string>>(SettingCommandHistory));
		}

		public override void PersistSettings(IUserSettings settings)
		{
			base.PersistSettings(settings);
			// Writes the controller's list under the same key that ConsumeSettings read, which
			// completes the round trip of the history.
			settings.SetValue(SettingCommandHistory, commandMemoryController.CommandList);
		}

		protected override void AfterBuild()
		{
			if (log.IsDebugEnabled)
			{
				log.Debug("CommanderPresenter.AfterBuild()");
			}

			base.AfterBuild();

			// If command-line parsing reported an error, the application exits and the return
			// keeps any startup task from being scheduled.
			if (commandLineSettings.Error != null)
			{
				mainView.ExitApplication();
				return;
			}

			// Calling the lost-focus handler directly paints the prompt box gray, which gives it
			// its unfocused look from the start.
			this.OnPromptLostFocus(this, EventArgs.Empty);

			TaskSequence initialTasks = new TaskSequence();
			// An explicit RunDefaultScript value wins. Without one, the default script runs only
			// when no scripts were given. For example, no flag and two scripts gives false, and no
			// flag and zero scripts gives true.
			bool runDefaultScript = commandLineSettings.RunDefaultScript.HasValue ? commandLineSettings.RunDefaultScript.Value : commandLineSettings.Scripts.Count == 0;
			if (runDefaultScript)
			{
				commandLog.Write(CommandLogMessageType.Info, TaskReportVerbosityLevel.Normal, "Running the default script...");
				// The default script is Scripts/default.mscript under the path that
				// GetAppDirectoryPath returns.
				IScript defaultScript = new FileScript(
					Path.Combine(this.applicationInfo.GetAppDirectoryPath("Scripts"), "default.mscript"),
					fileSystem);
				IRunScriptTask task = taskFactory.CreateRunScriptTask(true);
				task.Script = defaultScript;
				initialTasks.AddTask(task);
			}
			else
			{
				// When the default script is skipped, this one-line script is queued first so that
				// the ruleset aliased "default" is selected before any command-line script runs.
				IScript rulesetScript = new StringScript("use-ruleset alias=default");
				IRunScriptTask task = taskFactory.CreateRunScriptTask(true);
				task.Script = rulesetScript;
				initialTasks.AddTask(task);
			}

			this.AddScriptsToInitialTask(initialTasks);

			// Only an explicit true adds the exit script. A null or false value ends the sequence
			// with the READY message.
			if (commandLineSettings.ExitAfter.HasValue && commandLineSettings.ExitAfter.Value)
			{
				IScript exitScript = new StringScript("exit");
				IRunScriptTask task = taskFactory.CreateRunScriptTask(true);
				task.Script = exitScript;
				initialTasks.AddTask(task);
			}
			else
			{
				// Ready, OK message.
				initialTasks.AddTask(
					new CustomTask(
						TaskType.ScriptOperation,
						null,
						false,
						c => c.Write("READY")));
			}

			if (log.IsDebugEnabled)
			{
				log.Debug("CommanderPresenter.AfterBuild() is now going to start initial scripts");
			}

			// The sequence is registered with an AfterAppGuiBuiltSchedule rather than run inline,
			// so this method goes on to focus the prompt without waiting for the scripts.
			taskScheduler.RegisterTask(initialTasks, new AfterAppGuiBuiltSchedule());

			View.FocusOnCommandPrompt(false);
		}

		/// <summary>
		/// For each command-line script, in order, this appends a task that reports the script's
		/// name followed by the task that runs it. Each name is resolved through
		/// GetAppDirectoryPath.
		/// </summary>
		private void AddScriptsToInitialTask(TaskSequence initialTasks)
		{
			foreach (string scriptFileNameRel in commandLineSettings.Scripts)
			{
				// The variable is declared inside the loop body, so each reporting lambda captures
				// its own path and not the last one in the loop.
				string fullScriptFileName = this.applicationInfo.GetAppDirectoryPath(scriptFileNameRel);
			
				// Report that we're running a script...
				initialTasks.AddTask(
					new CustomTask(
						TaskType.ScriptOperation,
						null,
						false,
						c => c.Write("Running the script '{0}'...", fullScriptFileName)));

				
				ITask scriptTask;

				// Check if we deal with a Maperitive script, or an IronPython script.
				if (string.Compare(Path.GetExtension(fullScriptFileName), ".py", StringComparison.OrdinalIgnoreCase) == 0)
				{
					// Only a .py extension, compared case-insensitively so RUN.PY also matches,
					// selects the Python task. Any other extension, or none at all, is run as a
					// Maperitive script file.
					IRunPythonScriptTask pythonTask = taskFactory.CreateRunPythonScriptTask();
					pythonTask.ScriptFileName = fullScriptFileName;
					scriptTask = pythonTask;
				}
				else
				{
					IScript mscript = new FileScript(fullScriptFileName, fileSystem);
					IRunScriptTask task = taskFactory.CreateRunScriptTask(true);
					task.Script = mscript;
					scriptTask = task;
				}

				initialTasks.AddTask(scriptTask);
			}
		}

		private void OnCommandClear(object sender, EventArgs e)
		{
			View.SetCommandText(string.Empty);
		}

		/// <summary>
		/// Handles an event of user entering a command.
		/// </summary>
		/// <param name="sender">The event sender.</param>
		/// <param name="e">The event arguments.</param>
		[SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
		private void OnCommandEntered(object sender, CommandEventArgs e)
		{
			// An empty or null entry is not stored in history. It runs focus-map with error
			// recording and leaves the prompt text unchanged.
			if (e.CommandText == null || string.IsNullOrEmpty(e.CommandText))
			{
				scriptExecutor.ExecuteCommand("focus-map", CommandExecutionFlags.RecordErrors);
				return;
			}

			// The command is stored before it is executed, so it reaches history even if the
			// execution call throws.
			this.commandMemoryController.StoreCommand(e.CommandText);

			scriptExecutor.ExecuteCommand(e.CommandText, CommandExecutionFlags.None);
			// The prompt is cleared only after ExecuteCommand returns.
			View.SetCommandText(string.Empty);
		}

		private void OnCommandMemoryMoveToNext(object sender, EventArgs e)
		{
			// The prompt text changes only when the controller reports that it moved, so at either
			// end of the history the current text stays.
			bool moved = this.commandMemoryController.MoveNext();
			if (moved)
			{
				View.SetCommandText(this.commandMemoryController.CurrentCommand);
			}
		}

		private void OnCommandMemoryMoveToPrevious(object sender, EventArgs e)
		{
			bool moved = this.commandMemoryController.MovePrevious();
			if (moved)
			{
				View.SetCommandText(this.commandMemoryController.CurrentCommand);
			}
		}

		private void OnCommandTextTyped(object sender, KeyPressedEventArgs e)
		{
			// Whitespace and control characters, such as Enter or Backspace, skip autocompletion
			// and leave the key press unhandled.
			if (char.IsWhiteSpace(e.KeyChar) || char.IsControl(e.KeyChar))
			{
				return;
			}

			// This builds the text as it would read with the typed character appended at the end.
			string text = this.View.CommandText + e.KeyChar.ToString();
			// Autocompletion is on unless the setting turns it off, and it applies only to the
			// first word. For example, "ren" can be completed, but "render b" is left alone
			// because it contains a space.
			if (!userSettings.Get2<bool>("user.command-line-autocompletion", true) || text.Contains(" "))
			{
				return;
			}

			// When an alias matches, the prompt gets the completed text and the key press is
			// marked handled.
			string autoCompletedCommand = this.commandParser.AutoCompleteAlias(text);
			if (autoCompletedCommand != null)
			{
				View.SetCommandText(autoCompletedCommand);
				e.Handled = true;
			}
		}

		private void OnPromptFocused(object sender, EventArgs e)
		{
			// Selecting all the text on focus means the next keystroke replaces the previous
			// command.
			View.SetCommandPromptBoxColor("yellow");
			View.SelectAllCommandText();
		}

		private void OnPromptLostFocus(object sender, EventArgs e)
		{
			View.SetCommandPromptBoxColor("gray");
		}
	}
}
