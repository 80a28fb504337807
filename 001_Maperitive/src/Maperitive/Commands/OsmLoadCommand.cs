/*
 * Reads an OSM XML file into an in-memory OSM database as a task. Execute resolves the file name
 * through the command shell context, stores the full path in a field and fails before any task
 * starts if the file is missing. ExecuteTask then reads from that stored path, so Execute must run
 * first.
 */
using System.Diagnostics.CodeAnalysis;
using Brejc.Common.Commands;
using Brejc.Common.FileSystem;
using Brejc.Common.Tasks;
using Brejc.OsmLibrary;
using Karta.Scripting.Parameters;

namespace Maperitive.Commands
{
    /// <summary>
    /// Attempts to load a map from a file.
    /// </summary>
    [UserCommand(Alias = CommandAlias, Description = "loads an OSM file into the OSM buffer")]
    public class OsmLoadCommand : CommandTaskBase
    {
        #region Fields

        public const string CommandAlias = "osm-load";

        private readonly CommandShellContext commandShellContext;
        private readonly IFileSystem fileSystem;

        [SuppressMessage("Microsoft.Performance", "CA1823:AvoidUnusedPrivateFields")]
        private readonly FileSetScriptingParameter fileSetScriptingParameter;

        // Parsed command vars.
        private string fullFileName;

        #endregion

        #region Construction

        public OsmLoadCommand(CommandShellContext commandShellContext, IFileSystem fileSystem, FileSetScriptingParameter fileSetScriptingParameter)
        {
            this.commandShellContext = commandShellContext;
            this.fileSystem = fileSystem;
            this.fileSetScriptingParameter = fileSetScriptingParameter;
        }
        #endregion

        #region Properties

        /// <summary>
        /// Full path to file.
        /// </summary>
        [UserCommandArgument(Name = "file", Description = "OSM file name")]
        public string FileName { get; set; }

        public override string Title
        {
            get { return "Loading OSM Data"; }
        }

        #endregion

        public override bool RequiresUserInput()
        {
            return false;
        }

        public override void Execute(ITaskExecutionContext context)
        {
            this.fullFileName = this.commandShellContext.ConvertToFullPath(FileName);
            if (!this.fileSystem.DoesFileExist(this.fullFileName))
            {
                // The message carries the resolved full path, not the name as typed, so a relative
                // name shows where it was looked for.
                throw new CommandExecutionException("File '{0}' does not exist", this.fullFileName);
            }
            this.ExecuteTaskInlineOrOutline(context);
        }

        public override void ExecuteTask(ITaskExecutionContext context)
        {
            context.Write("Loading OSM file '{0}'", this.fullFileName);
            // A new database is created on every run, so each load starts empty.
            InMemoryOsmDatabase osmDb = new InMemoryOsmDatabase();

            OsmXmlReader osmReader = new OsmXmlReader();
            // Allows the read to be cancelled through the attached task context; the file system
            // passed to Read is the same one that checked the file exists.
            osmReader.AllowCancellation = true;
            osmReader.TaskExecutionContext = context;
            osmReader.Read(this.fullFileName, this.fileSystem, osmDb);
        }
    }
}
