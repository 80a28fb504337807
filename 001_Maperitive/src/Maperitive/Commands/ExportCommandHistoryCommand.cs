/*
 * Saves every remembered command to a text file, one command per line. The name given as the
 * "file" argument is first made absolute by the command shell context. The file is opened through
 * the file system abstraction and written as UTF-8 without a byte order mark. After a successful
 * write, the full path is stored in the file set scripting parameter, so commands that run later
 * can refer to the file just written.
 */
using System.IO;
using System.Text;
using Brejc.Common.Commands;
using Brejc.Common.FileSystem;
using Brejc.Common.Tasks;
using Karta.Scripting.Parameters;

namespace Maperitive.Commands
{
    [UserCommand(Alias = CommandAlias, Description = "exports the command history to a text file")]
    public class ExportCommandHistoryCommand : UserCommandBase
    {
        public const string CommandAlias = "export-command-history";
        private readonly ICommandMemoryController commandMemory;
        private readonly IFileSystem fileSystem;
        private readonly CommandShellContext commandShellContext;
        private readonly FileSetScriptingParameter fileSetScriptingParameter;
        /// <summary>
        /// Holds the "file" argument as the user gave it; it stays relative until Execute resolves
        /// it.
        /// </summary>
        private string outputFileName;

        public ExportCommandHistoryCommand(
            ICommandMemoryController commandMemory,
            IFileSystem fileSystem,
            CommandShellContext commandShellContext,
            FileSetScriptingParameter fileSetScriptingParameter)
        {
            this.commandMemory = commandMemory;
            this.fileSystem = fileSystem;
            this.commandShellContext = commandShellContext;
            this.fileSetScriptingParameter = fileSetScriptingParameter;
        }

        [UserCommandArgument(Name = "file", Description = "output file name", Default = true)]
        public string OutputFileName
        {
            get
            {
                return this.outputFileName;
            }

            set
            {
                this.outputFileName = value;
            }
        }

        public override void Execute(ITaskExecutionContext context)
        {
            // Resolving through the shell context makes a relative name refer to the shell's
            // notion of the current location, not the process working directory.
            string fullPath = this.commandShellContext.ConvertToFullPath(this.outputFileName);
            using (Stream commandsStream = this.fileSystem.OpenFileToWrite(fullPath))
            {
                // Passing false to UTF8Encoding omits the byte order mark. Disposing the writer
                // first flushes it before the outer stream is closed.
                using (StreamWriter writer = new StreamWriter(commandsStream, new UTF8Encoding(false)))
                {
                    this.WriteCommands(writer);
                }
            }

            // This line is reached only if writing did not throw, so a failed export leaves the
            // file set unchanged.
            this.fileSetScriptingParameter.FileSet.SetFile(fullPath);
        }

        private void WriteCommands(TextWriter writer)
        {
            // Commands are written in the order CommandList yields them, each on its own line.
            foreach (string command in this.commandMemory.CommandList)
            {
                writer.WriteLine(command);
            }
        }
    }
}
