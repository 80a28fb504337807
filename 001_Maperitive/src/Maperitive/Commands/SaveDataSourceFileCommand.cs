/*
 * Saves a map layer, chosen by index, to a file as a task. Execute looks the layer up and checks
 * that it supports file saving, keeping it in a field; ExecuteTask then resolves the destination
 * path, makes sure its directory exists, has the layer write itself and records the files written
 * in the shared file-set parameter. Execute must therefore run before ExecuteTask.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using Brejc.Common.Commands;
using Brejc.Common.FileSystem;
using Brejc.Common.Tasks;
using Karta.DataSources;
using Karta.MapControlling;
using Karta.Scripting.Parameters;

namespace Maperitive.Commands
{
    /// <summary>
    /// Saves a specific map source to the specified file.
    /// </summary>
    [UserCommand(Alias = CommandAlias, Description = "saves a specific map source to the specified file")]
    public class SaveDataSourceFileCommand : CommandTaskBase
    {
        public const string CommandAlias = "save-source";

        private string destFileName;
        private int sourceIndex;

        private readonly Karta.IMap map;
        private readonly CommandShellContext commandShellContext;
        private readonly FileSetScriptingParameter fileSetScriptingParameter;
        private readonly IFileSystem fileSystem;

        /// <summary>
        /// Set by Execute after the saveability check and read by ExecuteTask.
        /// </summary>
        private Karta.IMapDataLayer layerToSave;

        public SaveDataSourceFileCommand(IMainMapContext mainMapContext, CommandShellContext commandShellContext, FileSetScriptingParameter fileSetScriptingParameter, IFileSystem fileSystem)
        {
            this.map = mainMapContext.MainMap;
            this.commandShellContext = commandShellContext;
            this.fileSetScriptingParameter = fileSetScriptingParameter;
            this.fileSystem = fileSystem;
        }

        [UserCommandArgument(Name = "index", Description = "source index", ParameterType = typeof(IMapDataLayerRegistryParameter))]
        public int SourceIndex
        {
            get { return sourceIndex; }
            set { sourceIndex = value; }
        }

        [UserCommandArgument(Name = "file", Description = "destination file name", Default = true)]
        public string DestFileName
        {
            get { return destFileName; }
            set { destFileName = value; }
        }

        public override string Title
        {
            get { return "Saving Map Source"; }
        }

        public override bool RequiresUserInput()
        {
            return false;
        }

        [SuppressMessage("Microsoft.Performance", "CA1800:DoNotCastUnnecessarily")]
        public override void Execute(ITaskExecutionContext context)
        {
            // Verbose because it separates errors for debugging.
            try
            {
                this.layerToSave = this.map.GetUserLayerByIndex(this.sourceIndex);
                // Only layers implementing IFileBased can be saved, and this is checked before any
                // task starts.
                if (!(this.layerToSave is Karta.IFileBased))
                {
                    throw new CommandExecutionException("The map source is not saveable to file");
                }
            }
            catch (KeyNotFoundException)
            {
                // Only a KeyNotFoundException from the lookup lands here; the
                // CommandExecutionException thrown above is not caught and passes through
                // unchanged.
                throw new CommandExecutionException("There is no map source with an index {0}", this.sourceIndex);
            }
            this.ExecuteTaskInlineOrOutline(context);
        }

        public override void ExecuteTask(ITaskExecutionContext context)
        {
            // Both the progress message and the save use this resolved full path.
            string fullPath = this.commandShellContext.ConvertToFullPath(this.destFileName);

            context.Write("Saving map source with index {0} to the file '{1}'...", this.sourceIndex, fullPath);
            // The directory must exist before Save writes into it.
            this.fileSystem.EnsureDirectoryExists(Path.GetDirectoryName(fullPath));
            // Save adds the files it writes to this list, which is then handed to the file set.
            var savedFiles = new List<string>();
            ((Karta.IFileBased)this.layerToSave).Save(fullPath, savedFiles);
            // The file set is replaced with the saved files together with the destination's
            // directory.
            this.fileSetScriptingParameter.FileSet.SetFiles(Path.GetDirectoryName(fullPath), savedFiles);
            context.Write("Map source saved.");
        }
    }
}
