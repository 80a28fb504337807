/*
 * Replaces the contents of the shared file set with the lines of a text file, one entry per line.
 * The list file name is resolved against the shell's current directory before it is read. The file
 * set is always cleared first, so an earlier list is dropped rather than merged. Its base
 * directory changes only when the base-dir argument is given.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Brejc.Common;
using Brejc.Common.Commands;
using Brejc.Common.FileSystem;
using Brejc.Common.Tasks;
using System.Diagnostics.CodeAnalysis;
using Karta.Scripting.Parameters;

namespace Maperitive.Commands
{
    [UserCommand(Alias = CommandAlias, Description = "loads the file list from a text file")]
    public class LoadFileListCommand : CommandTaskBase
    {
        public const string CommandAlias = "load-file-list";
        /// <summary>
        /// Required argument naming the text file to read.
        /// </summary>
        private string listFileName;
        private readonly CommandShellContext commandShellContext;
        private readonly IFileSystem fileSystem;
        private readonly FileSetScriptingParameter fileSetScriptingParameter;

        public LoadFileListCommand(
            CommandShellContext commandShellContext,
            IFileSystem fileSystem,
            FileSetScriptingParameter fileSetScriptingParameter)
        {
            this.commandShellContext = commandShellContext;
            this.fileSystem = fileSystem;
            this.fileSetScriptingParameter = fileSetScriptingParameter;
        }

        [UserCommandArgument(Name = "file", Description = "file name", Optional = false, Default = true)]
        public string ListFileName
        {
            get { return listFileName; }
            set { listFileName = value; }
        }

        [UserCommandArgument(Name = "base-dir", Description = "base local directory to use for the file list", Optional = true)]
        public string BaseDir { get; set; }

        public override string Title
        {
            get { return "Loading File List"; }
        }

        public override bool RequiresUserInput()
        {
            return false;
        }

        [SuppressMessage("Microsoft.Performance", "CA1800:DoNotCastUnnecessarily")]
        public override void Execute(ITaskExecutionContext context)
        {
            ExecuteTaskInlineOrOutline(context);
        }

        public override void ExecuteTask(ITaskExecutionContext context)
        {
            // Relative list file names are resolved against the shell's current directory.
            string localListFileName = this.commandShellContext.ConvertToFullPath(this.listFileName);
            context.Write("Loading the file list from a file {0}...", localListFileName);
            // Clearing first means that loading the same list twice does not duplicate entries.
            this.fileSetScriptingParameter.FileSet.ClearList();
            if (this.BaseDir != null)
            {
                // Stored as given. Without the argument, the file set keeps whatever base
                // directory it already had.
                this.fileSetScriptingParameter.FileSet.BaseDir = this.BaseDir;
            }
            // Every line read is passed to AddFile as it stands.
            foreach (string fileName in this.fileSystem.ReadFileAsStringLines(localListFileName))
            {
                this.fileSetScriptingParameter.FileSet.AddFile(fileName);
            }
            // Reports the file set's total after loading, which comes entirely from this list
            // because the set was cleared.
            context.Write("Read {0} files in the list", this.fileSetScriptingParameter.FileSet.Files.Count);
        }
    }
}
