/*
 * Writes the paths in the shared file set to a text file, one per line, and then makes that list
 * file the file set's only content. ExecuteTask resolves the output path through the command shell
 * context and creates its directory. It writes the text as UTF-8 without a byte-order mark and
 * logs how many paths were written. Finally it calls SetFile with the new file's path.
 */
using System.Text;
using Brejc.Common.Commands;
using Brejc.Common.FileSystem;
using Brejc.Common.Tasks;
using Karta.Scripting.Parameters;
using System.IO;

namespace Maperitive.Commands
{
	[UserCommand(Alias = CommandAlias, Description = "saves the file list into a text file", HelpLink = "SaveFileList")]
	public class SaveFileListCommand : CommandTaskBase
	{
		public const string CommandAlias = "save-file-list";
        private readonly CommandShellContext commandShellContext;
        private readonly IFileSystem fileSystem;
        private readonly FileSetScriptingParameter fileSetScriptingParameter;

        /// <summary>
        /// The default is a relative path under "output", resolved against the command shell
        /// context at execution time.
        /// </summary>
        private string exportFileName = System.IO.Path.Combine("output", "file-list.txt");

		[UserCommandArgument(Name = "file", Description = "list file name", Optional=true)]
		public string ExportFileName
		{
            get
            {
                return this.exportFileName;
            }
            set
            {
                this.exportFileName = value;
            }
		}

        public SaveFileListCommand(CommandShellContext commandShellContext, IFileSystem fileSystem, FileSetScriptingParameter fileSetScriptingParameter)
        {
            this.commandShellContext = commandShellContext;
            this.fileSystem = fileSystem;
            this.fileSetScriptingParameter = fileSetScriptingParameter;
        }

		public override string Title
		{
			get { return "Saving File List"; }
		}

		public override bool RequiresUserInput()
		{
			return false;
		}

		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1800:DoNotCastUnnecessarily")]
		public override void Execute(ITaskExecutionContext context)
		{
            this.ExecuteTaskInlineOrOutline(context);
		}

        public override void ExecuteTask(ITaskExecutionContext context)
        {
            string fullPath = this.commandShellContext.ConvertToFullPath(this.exportFileName);
            context.Write("Saving the file list into a file {0}...", fullPath);
            StringBuilder listBuilder = new StringBuilder();
            var files = this.fileSetScriptingParameter.FileSet.Files;
            foreach (var file in files)
            {
                // AppendLine ends every entry, including the last, with Environment.NewLine. An
                // empty file set produces an empty file and logs a count of 0.
                listBuilder.AppendLine(file);
            }
            // GetDirectoryName is applied to the full path, so the parent folder is created when
            // it is missing before WriteFile runs.
            this.fileSystem.EnsureDirectoryExists(Path.GetDirectoryName(fullPath));
            this.fileSystem.WriteFile(fullPath, listBuilder.ToString(), new UTF8Encoding(false));
            context.Write("Written {0} files in the list", files.Count);
            // This runs after the write, so the file set is replaced only once the list has been
            // saved. Later commands that use the file set see the list file rather than the
            // original entries.
            this.fileSetScriptingParameter.FileSet.SetFile(fullPath);
        }
    }
}
