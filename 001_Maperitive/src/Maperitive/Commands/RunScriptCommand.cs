/*
 * Runs a script file given as a command argument, resolving it to a full path and adding it to the
 * recent-scripts history before executing it.
 */
using Brejc.Common.Commands;
using Brejc.Common.FileSystem;
using Brejc.Common.Tasks;
using Deska.Scripting;
using Maperitive.Scripting;

namespace Maperitive.Commands {
	[UserCommand(Alias = CommandAlias, Description = "runs a script file")]
	public class RunScriptCommand : UserCommandBase {
		public const string CommandAlias = "run-script";

		private readonly IScriptExecutor scriptExecutor;
		private readonly IFileSystem fileSystem;
		private readonly CommandShellContext commandShellContext;
		private readonly IRecentScriptsHistory recentScriptsHistory;

		private string scriptFileName;

		public RunScriptCommand( IScriptExecutor scriptExecutor, IFileSystem fileSystem, 
			CommandShellContext commandShellContext, IRecentScriptsHistory recentScriptsHistory ){
			this.scriptExecutor = scriptExecutor;
			this.fileSystem = fileSystem;
			this.commandShellContext = commandShellContext;
			this.recentScriptsHistory = recentScriptsHistory;
		}

		[UserCommandArgument(Name = "file", Description = "script file name")]
		public string ScriptFileName {
			get { return scriptFileName; }
			set { scriptFileName = value; }
		}

		public override void Execute( ITaskExecutionContext context ){
			string fullPath = commandShellContext.ConvertToFullPath( scriptFileName );
			try {
				// The path is recorded before the script runs, so it enters the history even when
				// the script then fails.
				recentScriptsHistory.Record( fullPath );
				FileScript script = new FileScript( fullPath, fileSystem );
				scriptExecutor.ExecuteScript( script, context, false );
			} catch (System.IO.IOException ex){
				// Only I/O failures become command errors that name the path; other exceptions
				// from the script propagate unchanged.
				throw new CommandExecutionException( "Could not execute the script file '{0}': {1}", fullPath, ex.Message );
			}
		}
	}
}
