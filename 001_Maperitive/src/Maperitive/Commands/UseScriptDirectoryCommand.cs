/*
 * Implements the use-script-dir command, which sets the shell's current directory to the directory
 * of the script currently being run, as the shell context reports it.
 */
using Brejc.Common.Commands;
using Brejc.Common.Tasks;
using System.IO;

namespace Maperitive.Commands
{
	[UserCommand(Alias = UseScriptDirectoryCommand.CommandAlias, Description = "changes the current directory to the one where the currently running script is in", HelpLink = "UseScriptDirectory")]
	[System.CLSCompliant(false)]
	public class UseScriptDirectoryCommand : UserCommandBase
	{
		public const string CommandAlias = "use-script-dir";
		
		private readonly CommandShellContext commandShellContext;
		
		public UseScriptDirectoryCommand(CommandShellContext commandShellContext)
		{
			this.commandShellContext = commandShellContext;
		}
	
		public override void Execute(ITaskExecutionContext context)
		{
			string fileName = this.commandShellContext.CurrentScriptFileName;
			// A null script file name means no script is running, so the command fails when typed
			// interactively.
			if (fileName == null)
			{
				throw new CommandExecutionException("{0} command can only be run inside a script", CommandAlias);
			}
			
			this.commandShellContext.CurrentDirectory = Path.GetDirectoryName(fileName);
		}
	}
}
