/*
 * Writes the current map as a script that reloads its file-based sources with their rulesets.
 * Execute first refuses to run if any user file-based layer is unsaved, then resolves the script
 * path and walks those layers in map order: each source is passed with the script directory to the
 * helper's MoveSourceOutOfTempStorage, a use-ruleset line is added when the ruleset changes, and a
 * load line is added with a path made relative to the script directory where possible. The script
 * is saved and recorded in the file-set parameter only when at least one source was written.
 */
using Brejc.Common.Commands;
using Brejc.Common.Tasks;
using Deska.Scripting;
using Karta.Scripting.Parameters;
using Maperitive.Services;
using System.Diagnostics.CodeAnalysis;
using Karta.DataSources;
using Karta.MapControlling;
using System;

namespace Maperitive.Commands
{
    /// <summary>
    /// Saves the current map to a script file.
    /// </summary>
    [UserCommand(Alias = CommandAlias, Description = "saves the current map as a Maperitive script", HelpLink = "SaveMapScript")]
    public class SaveMapScriptCommand : UserCommandBase
    {
        public const string CommandAlias = "save-map-script";

        private readonly IScriptWriter scriptWriter;
        private readonly ISaveMapScriptHelper saveMapScriptHelper;
        private readonly Karta.IMap map;
        private readonly IRenderingRulesetsRegistry rulesetsRegistry;
        private readonly CommandShellContext commandShellContext;
        private readonly FileSetScriptingParameter fileSetScriptingParameter;

        private string scriptFileName;

        [SuppressMessage("Microsoft.Naming", "CA1702:CompoundWordsShouldBeCasedCorrectly", MessageId = "scriptWriter")]
        public SaveMapScriptCommand(
            IScriptWriter scriptWriter,
            ISaveMapScriptHelper saveMapScriptHelper,
            IMainMapContext mainMapContext,
            IRenderingRulesetsRegistry rulesetsRegistry,
            CommandShellContext commandShellContext,
            FileSetScriptingParameter fileSetScriptingParameter)
        {
            this.scriptWriter = scriptWriter;
            this.saveMapScriptHelper = saveMapScriptHelper;
            this.map = mainMapContext.MainMap;
            this.rulesetsRegistry = rulesetsRegistry;
            this.commandShellContext = commandShellContext;
            this.fileSetScriptingParameter = fileSetScriptingParameter;
        }

        [UserCommandArgument(Name = "file", Description = "script file name")]
        public string ScriptFileName
        {
            get { return this.scriptFileName; }
            set { this.scriptFileName = value; }
        }

        public override void Execute(ITaskExecutionContext context)
        {
            // Checked before anything is appended to the script writer, so an unsaved source stops
            // the command with nothing written.
            this.AssertAllSourcesAreSaved();
            var fullPath = this.commandShellContext.ConvertToFullPath(ScriptFileName);
            var scriptDir = System.IO.Path.GetDirectoryName(fullPath);
            // The script directory comes from the resolved full path, so relative source paths are
            // computed against the folder the script is saved into.
            if (this.ProcessMapSources(scriptDir))
            {
                this.scriptWriter.SaveToFile(fullPath);
                this.fileSetScriptingParameter.FileSet.SetFile(fullPath);
                context.Write("Saved map script file {0}", fullPath);
            }
            else
            {
                context.Write("Nothing to save");
            }
        }

        private bool ProcessMapSources(string scriptDir)
        {
            bool anySources = false;
            RenderingRulesetRegistration currentRegistration = null;
            // Same filter as AssertAllSourcesAreSaved, so every layer handled here has passed the
            // saved check.
            foreach (var layer in this.map.EnumerateLayers(x => !x.IsSystem && x is Karta.IFileBased))
            {
                anySources = true;
                var fileBasedSource = (Karta.IFileBased)layer;
                // Runs before the load line is built, so that line uses whatever FileName the
                // helper leaves on the source.
                this.saveMapScriptHelper.MoveSourceOutOfTempStorage(fileBasedSource, scriptDir);

                if (layer.IsRulesDriven)
                {
                    // The returned registration is carried into the next iteration; for example,
                    // layers using rulesets A, A, B give one use line for A, two load lines, one
                    // use line for B and a third load line.
                    currentRegistration = this.AddUseRulesetCommand(currentRegistration, layer);
                }

                AppendLoadSourceCommand(fileBasedSource, this.scriptWriter, scriptDir);
            }
            return anySources;
        }

        private RenderingRulesetRegistration AddUseRulesetCommand(RenderingRulesetRegistration currentRegistration, Karta.IMapDataLayer layer)
        {
            // A rules-driven layer is expected to implement IRulesDrivenMapDataLayer, else the
            // cast throws. A null ruleset writes no line and keeps the current registration.
            var layerRuleset = ((Karta.IRulesDrivenMapDataLayer)layer).Rules;
            if (layerRuleset != null)
            {
                var registration = this.rulesetsRegistry.FindRegistration(layerRuleset);
                // Compared with !=, so a line is written only when this layer's registration
                // differs from that of the last rules-driven layer that wrote one.
                if (currentRegistration != registration)
                {
                    // Built-in rulesets are referenced by alias, all others by their location.
                    if (registration.BuiltIn)
                    {
                        var rulesetAlias = this.rulesetsRegistry.FindAlias(registration);
                        this.scriptWriter.AppendLine("{0} alias=\"{1}\"", UseRulesetCommand.CommandAlias, rulesetAlias);
                    }
                    else
                    {
                        this.scriptWriter.AppendLine("{0} location=\"{1}\"", UseRulesetCommand.CommandAlias, registration.Location);
                    }
                    currentRegistration = registration;
                }
            }
            return currentRegistration;
        }

        private void AssertAllSourcesAreSaved()
        {
            foreach (var layer in this.map.EnumerateLayers(x => !x.IsSystem && x is Karta.IFileBased))
            {
                if (!((Karta.IFileBased)layer).IsSaved)
                {
                    throw new CommandExecutionException("One or more map sources have not been saved to the disk. You must first save all your map sources before calling this command.");
                }
            }
        }

        private static string ConvertToRelativeIfPossible(string fileName, string scriptDir)
        {
            // The directory gets exactly one trailing separator before the prefix test, so
            // "C:\maps" and "C:\maps\" both match a file under it while "C:\maps2\a.osm" does not;
            // case is ignored.
            if (fileName.StartsWith(scriptDir.TrimEnd(System.IO.Path.DirectorySeparatorChar) + System.IO.Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase))
            {
                // The skip covers the directory and its separator: with scriptDir "C:\maps" and
                // file "C:\maps\data\a.osm", startIndex is 7, becomes 8, and the result is
                // "data\a.osm".
                int startIndex = scriptDir.Length;

                if (!scriptDir.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString(), StringComparison.OrdinalIgnoreCase))
                {
                    startIndex++;
                }
                return fileName.Substring(startIndex);
            }
            // Files outside the script directory keep their full path.
            return fileName;
        }

        [SuppressMessage("Microsoft.Performance", "CA1800:DoNotCastUnnecessarily")]
        private static void AppendLoadSourceCommand(Karta.IFileBased layer, IScriptWriter script, string scriptDir)
        {
            // Image layers are reloaded with load-image so their background flag, written
            // lowercase as true or false, is kept; all other sources use load-source.
            if (layer is ImageLayer)
            {
                var imageLayer = (ImageLayer)layer;
                script.AppendLine("{0} file=\"{1}\" background={2}", LoadImageCommand.CommandAlias, ConvertToRelativeIfPossible(layer.FileName, scriptDir), imageLayer.DrawInBackground.ToString().ToLowerInvariant());
            }
            else
            {
                script.AppendLine("{0} \"{1}\"", LoadSourceCommand.CommandAlias, ConvertToRelativeIfPossible(layer.FileName, scriptDir));
            }
        }
    }
}
