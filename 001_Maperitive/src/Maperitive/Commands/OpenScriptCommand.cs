/*
 * Lets an interactive user pick a single Maperitive script file and run it. Execute shows the file
 * dialog and stores the chosen name in a field. It then calls ExecuteTaskInlineOrOutline, which
 * leads to ExecuteTask. ExecuteTask records the file's full path in the recent-scripts history and
 * passes the file to the script executor. The dialog only opens when the context is interactive,
 * so the command does nothing when run from a script.
 */
using Brejc.Common.Commands;
using Brejc.Common.FileSystem;
using Brejc.Common.Tasks;
using Deska.Mvp;
using Deska.Scripting;
using Deska.Texo;
using Maperitive.Gui.Services;
using Maperitive.Scripting;
#pragma warning disable 1591

namespace Maperitive.Commands
{
    [UserCommand(Alias = CommandAlias, Description = "opens a file dialog to let the user choose script to run")]
    public class OpenScriptCommand : CommandTaskBase
    {
        public const string CommandAlias = "open-script";
        private readonly ITexoFactory texoFactory;
        private readonly IMaperitiveDesktop maperitiveDesktop;
        private readonly IScriptExecutor scriptExecutor;
        private readonly CommandShellContext commandShellContext;
        private readonly IFileSystem fileSystem;
        private readonly IRecentScriptsHistory recentScriptsHistory;
        /// <summary>
        /// Set by Execute from the dialog and read later by ExecuteTask, so ExecuteTask relies on
        /// Execute having run first on the same instance.
        /// </summary>
        private string scriptFileName;

        public OpenScriptCommand(ITexoFactory texoFactory, IMaperitiveDesktop maperitiveDesktop, IScriptExecutor scriptExecutor, CommandShellContext commandShellContext,
            IFileSystem fileSystem, IRecentScriptsHistory recentScriptsHistory)
        {
            this.texoFactory = texoFactory;
            this.maperitiveDesktop = maperitiveDesktop;
            this.scriptExecutor = scriptExecutor;
            this.commandShellContext = commandShellContext;
            this.fileSystem = fileSystem;
            this.recentScriptsHistory = recentScriptsHistory;
        }

        public override string Title
        {
            get
            {
                return "Running Script";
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
            dialogSettings.Multiselect = false;
            dialogSettings.SupportMultiDottedExtensions = true;
            dialogSettings.Title = "Open Script";
            FillDialogFilter(dialogSettings);
            string result = this.texoFactory.ShowChooseFilesDialog(dialogSettings, this.maperitiveDesktop.MainForm);
            // Any dialog result other than the exact string "OK", such as a cancel, ends the
            // command without running anything.
            if (result != "OK")
            {
                return;
            }
            this.scriptFileName = dialogSettings.FileName;
            this.ExecuteTaskInlineOrOutline(context);
        }

        public override void ExecuteTask(ITaskExecutionContext context)
        {
            // The history stores the path converted by ConvertToFullPath. FileScript receives the
            // file name exactly as the dialog returned it.
            string filePathAbsolute = this.commandShellContext.ConvertToFullPath(this.scriptFileName);
            this.recentScriptsHistory.Record(filePathAbsolute);
            this.scriptExecutor.ExecuteScript(new FileScript(this.scriptFileName, this.fileSystem));
        }

        /// <summary>
        /// The filters are cleared first, so the dialog shows exactly two entries: .mscript files
        /// and all files.
        /// </summary>
        private static void FillDialogFilter(ChooseFilesDialogSettings settings)
        {
            settings.ClearFilters();
            settings.AddFilterItem("Maperitive script files (*.mscript)", new string[] { "mscript" });
            settings.AddFilterItem("All files", new string[] { "*" });
        }
    }
}
