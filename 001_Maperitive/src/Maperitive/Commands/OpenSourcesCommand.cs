/*
 * Lets an interactive user pick one or more map source files and loads them by running a generated
 * script. That script has one load-source command line per file. Execute shows a multi-select
 * dialog and keeps the chosen names. OpenMapSources then builds and runs the script. When more
 * than one file is chosen, map painting is suspended before loading. Painting is turned back on in
 * each of the success, failure and abortion hooks, so it is restored however the task ends.
 */
using Brejc.Common;
using Brejc.Common.Commands;
using Brejc.Common.Tasks;
using Deska.Mvp;
using Deska.Scripting;
using Deska.Texo;
using Karta;
using Karta.MapControlling;
using Maperitive.Gui.Services;
using Maperitive.Services.MapDataSourceLoading;

using System.Text;
using System.Globalization;

#pragma warning disable 1591

namespace Maperitive.Commands
{
    [UserCommand(Alias = CommandAlias, Description = "opens a file dialog to let the user choose map source files to load")]
    public class OpenSourcesCommand : CommandTaskBase
    {
        public const string CommandAlias = "open-sources";
        private readonly IMainMapContext mainMapContext;
        private readonly ITexoFactory texoFactory;
        private readonly IMaperitiveDesktop maperitiveDesktop;
        private readonly IMapDataSourceFileTypesRegistry mapDataSourceFileTypesRegistry;
        private readonly IScriptExecutor scriptExecutor;
        /// <summary>
        /// Filled by Execute from the dialog and consumed by OpenMapSources. It is not set when the
        /// command runs non-interactively, because Execute returns before that point.
        /// </summary>
        private string[] sourceFileNames;

        public OpenSourcesCommand(IMainMapContext mainMapContext, ITexoFactory texoFactory, IMaperitiveDesktop maperitiveDesktop, IMapDataSourceFileTypesRegistry mapDataSourceFileTypesRegistry,
            IScriptExecutor scriptExecutor)
        {
            this.mainMapContext = mainMapContext;
            this.texoFactory = texoFactory;
            this.maperitiveDesktop = maperitiveDesktop;
            this.mapDataSourceFileTypesRegistry = mapDataSourceFileTypesRegistry;
            this.scriptExecutor = scriptExecutor;
        }

        public override string Title
        {
            get
            {
                return "Opening Map Sources";
            }
        }

        public override bool RequiresUserInput()
        {
            return false;
        }

        public override void Execute(ITaskExecutionContext context)
        {
            if (!context.IsInteractive)
            {
                return; // Don't do anything while executing inside a script
            }
            ChooseFilesDialogSettings dialogSettings = new ChooseFilesDialogSettings();
            dialogSettings.Multiselect = true;
            dialogSettings.SupportMultiDottedExtensions = true;
            dialogSettings.Title = "Open Map Source";
            this.FillDialogFilter(dialogSettings);
            string result = this.texoFactory.ShowChooseFilesDialog(dialogSettings, this.maperitiveDesktop.MainForm);
            // Cancelling the dialog, or any result other than "OK", leaves sourceFileNames
            // untouched and loads nothing.
            if (result != "OK")
            {
                return;
            }
            this.sourceFileNames = dialogSettings.FileNames;
            this.ExecuteTaskInlineOrOutline(context);
        }

        public override void ExecuteTask(ITaskExecutionContext context)
        {
            this.OpenMapSources();
        }

        public override void AfterAbortion(ITaskExecutionContext context)
        {
            base.AfterAbortion(context);
            // If we loaded >1 files, we first suspended map painting; now we resume it.
            this.mainMapContext.MainMap.PaintingSuspended = false;
        }

        public override void AfterFailure(ITaskExecutionContext context)
        {
            base.AfterFailure(context);
            // If we loaded >1 files, we first suspended map painting; now we resume it.
            this.mainMapContext.MainMap.PaintingSuspended = false;
        }

        public override void AfterSuccess(ITaskExecutionContext context, bool runningInsideScript)
        {
            base.AfterSuccess(context, runningInsideScript);
            // If we loaded >1 files, we first suspended map painting; now we resume it.
            this.mainMapContext.MainMap.PaintingSuspended = false;
        }

        /// <summary>
        /// "All files" is added first. Each registered source type then adds its own filter, using
        /// that type's plural description and its extensions.
        /// </summary>
        private void FillDialogFilter(ChooseFilesDialogSettings settings)
        {
            settings.ClearFilters();
            settings.AddFilterItem("All files", new string[] { "*" });
            foreach (IMapDataSourceFileTypeRegistration fileType in this.mapDataSourceFileTypesRegistry.ListTypes())
            {
                settings.AddFilterItem(fileType.FileTypeDescriptionPlural, fileType.FileTypeExtensions);
            }
        }

        private void OpenMapSources()
        {
            // Painting is suspended only for two or more files, which avoids repainting after each
            // file loads. A single file loads with painting left on.
            if (this.sourceFileNames.Length > 1)
            {
                this.mainMapContext.MainMap.PaintingSuspended = true;
            }
            StringBuilder scriptBuilder = new StringBuilder();
            foreach (string fileName in this.sourceFileNames)
            {
                // Each file becomes a line of the form alias "path". The path is quoted so that
                // spaces in it survive, and InvariantCulture keeps the formatting independent of
                // the user's locale. For example, two chosen files produce two such lines
                // separated by Environment.NewLine.
                scriptBuilder.AppendFormat(CultureInfo.InvariantCulture, "{0} \"{1}\"{2}", LoadSourceCommand.CommandAlias, fileName, System.Environment.NewLine);
            }
            this.scriptExecutor.ExecuteScript(new StringScript(scriptBuilder.ToString()));
        }
    }
}
