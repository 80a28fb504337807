/*
 * Implements the zip command as a command task. Execute checks and normalizes the arguments and
 * then calls ExecuteTaskInlineOrOutline, which leads to ExecuteTask and the zipper. AfterSuccess
 * points the shared file-set parameter at the new zip file, so later commands can use it, and
 * reports the file's size.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;

using Brejc.Common;
using Brejc.Common.Commands;
using Brejc.Common.FileSystem;
using Brejc.Common.Tasks;

using Karta.Scripting.Parameters;
using Maperitive.Commands;
using Maperitive.Services;

namespace Maperitive.Commands
{
	[UserCommand(Alias = ZipFilesCommand.CommandAlias, Description = "zips files", HelpLink = "ZipFiles")]
	public class ZipFilesCommand : CommandTaskBase
	{
		public const string CommandAlias = "zip";
		
		private readonly CommandShellContext commandShellContext;
		private readonly IFileSystem fileSystem;
		private readonly IZipper zipper;
		private readonly FileSetScriptingParameter fileSetScriptingParameter;

		public ZipFilesCommand(CommandShellContext commandShellContext, IFileSystem fileSystem, IZipper zipper, FileSetScriptingParameter fileSetScriptingParameter)
		{
			this.commandShellContext = commandShellContext;
			this.fileSystem = fileSystem;
			this.zipper = zipper;
			this.fileSetScriptingParameter = fileSetScriptingParameter;
		}
		
		public override string Title
		{
		    get
		    {
		        return "Zipping Files";
		    }
		}

		[UserCommandArgument(Name = "zip-file", Description = "zip file name", Optional = false, Default = true)]
		public string ZipFileName { get; set; }

		[UserCommandArgument(Name = "base-dir", Description = "base directory to use when zipping", Optional = true)]
		public string BaseDir { get; set; }

		[UserCommandArgument(Name = "compression", Description = "compression level (from 0 to 9)")]
		public int? CompressionLevel { get; set; }

		[UserCommandArgument(Name = "files", Description = "files to zip")]
		[SuppressMessage("Microsoft.Design", "CA1002:DoNotExposeGenericLists")]
		[SuppressMessage("Microsoft.Usage", "CA2227:CollectionPropertiesShouldBeReadOnly")]
		public FileSet Files { get; set; }

		public override bool RequiresUserInput()
		{
		    return false;
		}

		public override void Execute(ITaskExecutionContext context)
		{
            // A null level is passed to the zipper as is; otherwise 0 to 9 inclusive is accepted,
            // so 9 passes and 10 fails.
            if (this.CompressionLevel != null && (this.CompressionLevel < 0 || this.CompressionLevel > 9))
			{
				throw new CommandExecutionException("Zip compression level {0} is out of range. It should be a value from 0 to 9", this.CompressionLevel);
			}

			// The zip name is made a full path before anything else, so ExecuteTask and
			// AfterSuccess both work with the same absolute path.
			this.ZipFileName = this.commandShellContext.ConvertToFullPath(this.ZipFileName);

			// With an empty file set the command only writes a message and returns, so the task is
			// never started.
			if (this.Files.Files.Count == 0)
			{
				context.Write("Nothing to zip");
			    return;
			}

			// The base directory argument wins over the file set's own; an existing file-set base
			// directory is kept; otherwise the current directory is used.
			if (this.BaseDir != null)
			{
				this.Files.BaseDir = commandShellContext.ConvertToFullPath(this.BaseDir);
			}
			else if (this.Files.BaseDir == null)
			{
				this.Files.BaseDir = this.commandShellContext.CurrentDirectory;
			}

			this.ExecuteTaskInlineOrOutline(context);
		}

		public override void ExecuteTask(ITaskExecutionContext context)
		{
			// The format arguments are placed out of order on purpose: {1} is the file count and
			// {0} is the zip file name.
			context.Write("Zipping {1} files to '{0}'...", this.ZipFileName, this.Files.Files.Count);
			this.zipper.Zip(context, this.ZipFileName, this.Files, this.CompressionLevel);
		}

		public override void AfterSuccess(ITaskExecutionContext context, bool runningInsideScript)
		{
			// The file-set parameter is set to the zip file before its size is read and reported.
			this.fileSetScriptingParameter.FileSet.SetFile(this.ZipFileName);			
			IFileInformation fileInformation = this.fileSystem.GetFileInformation(this.ZipFileName);
			context.Write("Zipped files to '{0}' ({1})", this.ZipFileName, FormattingUtils.FormatByteSizeToString(fileInformation.Length, CultureInfo.InvariantCulture));
			base.AfterSuccess(context, runningInsideScript);
		}
	}
}
