/*
 * Implements the change-dir command, also callable as change-directory, which sets the shell's
 * current directory. The argument is first resolved to a full path by the shell context. The
 * directory must exist before it replaces the current one.
 */
using System;
using System.IO;

using Brejc.Common.Commands;
using Brejc.Common.FileSystem;
using Brejc.Common.Tasks;

namespace Maperitive.Commands
{
	[UserCommand(
		Aliases = new string[] { ChangeDirectoryCommand.CommandAlias, "change-directory" },
		Description = "changes the current directory",
		HelpLink = "ChangeDirectory"
	)]
	[System.CLSCompliant(false)]
	public class ChangeDirectoryCommand : UserCommandBase
	{
		public const string CommandAlias = "change-dir";
		
		private readonly CommandShellContext commandShellContext;
		private readonly IFileSystem fileSystem;
		private string directory;
		
		public ChangeDirectoryCommand(CommandShellContext commandShellContext, IFileSystem fileSystem)
		{
			this.commandShellContext = commandShellContext;
			this.fileSystem = fileSystem;
		}
		
		[UserCommandArgument(Name = "dir", Description = "directory")]
		public string Directory
		{
			get
			{
				return directory;
			}
			set
			{
				directory = value;
			}
		}
	
		public override void Execute(ITaskExecutionContext context)
		{
			string fullPath = this.commandShellContext.ConvertToFullPath(this.directory);
			// The existence check comes before the assignment, so for a missing directory the
			// current directory stays as it was.
			if (!this.fileSystem.DoesDirectoryExist(fullPath))
			{
				throw new CommandExecutionException("The directory does not exist");
			}

			this.commandShellContext.CurrentDirectory = fullPath;
		}
	}
}
