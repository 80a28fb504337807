/*
 * Drives the main window. It opens the child views once the window is shown, centers the map on
 * the saved position, routes key presses and dropped files to the script executor, and saves
 * full-screen and map state on closing. Settings come in through ConsumeSettings, which fills the
 * first-time, last-run-version and obsolete flags. PersistSettings writes them back along with the
 * running version. Property change events toggle full-screen mode.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using Brejc.Common.Events;
using Brejc.Common.FileSystem;
using Brejc.Common.Props;
using Brejc.MapProjections;
using Deska;
using Deska.EventHandling;
using Deska.Infrastructure;
using Deska.Mvp;
using Deska.Mvp.Presenters;
using Deska.Scripting;
using Deska.Theming;
using Karta;
using Karta.MapControlling;
using log4net;
using Maperitive.CommandLine;
using Maperitive.Gui.Models;
using Maperitive.Gui.Presenters.Notices;
using Maperitive.Gui.Views;
using Maperitive.Processing;
using Maperitive.Services;
using Maperitive.Services.MapDataSourceLoading;
using Brejc.Geometry;

#pragma warning disable 612

namespace Maperitive.Gui.Presenters
{
    public class MaperitiveMainPresenter : MainAppPresenterBase<IMaperitiveMainView>,
        IUserSettingsConsumer, IListener<PropertiesEventArgs>
    {
        public const string StoreKeyPrefix = "Main.";

        /// <summary>
        /// Hidden settings: whether the app has run before, and the version string of the last run,
        /// which is compared with the current version to decide whether to show the release
        /// history.
        /// </summary>
        private const string SettingFirstTimeUse = "app.first-time";
        private const string SettingLastRunVersion = "app.last-run-version";

        private static readonly ILog log = LogManager.GetLogger(typeof (MaperitiveMainPresenter));
        private readonly ICommanderView commanderView;
        private bool isObsoleteVersion;
        /// <summary>
        /// Starts true, so until ConsumeSettings reads the stored value the app counts as being
        /// used for the first time.
        /// </summary>
        private bool firstTimeUse = true;
        private bool firstTimeUseAlways;
        private readonly IKeyboardHandler keyboardHandler;
        private string lastRunVersion;
        private readonly INoticeFactory noticeFactory;

        private readonly IApplicationInfo applicationInfo;
        private readonly IFileSystem fileSystem;
        private readonly IViewsManager viewsManager;

        [SuppressMessage("Microsoft.Performance", "CA1823:AvoidUnusedPrivateFields")]
        private readonly IDialogsRunner dialogsRunner;

        private readonly IUserSettings userSettings;
        private readonly BasicUserSettings basicUserSettings;
        private readonly ITaskSchedulingContext taskSchedulingContext;
        private readonly IScriptExecutor scriptExecutor;
        private readonly ICommandLineHelp commandLineHelp;
        private readonly CommandLineSettings commandLineSettings;
        private readonly IMainMapContext mainMapContext;
        private readonly IMapDataSourceFileRecognizer mapDataSourceFileRecognizer;
        private readonly IDocumentationBrowsing documentationBrowsing;
        private readonly IThemeProvider themeProvider;

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public MaperitiveMainPresenter(
            IMaperitiveMainView view,
            ICommanderView commanderView,
            IEventAggregator eventAggregator,
            IKeyboardHandler keyboardHandler,
            INoticeFactory noticeFactory,
            IApplicationInfo applicationInfo,
            IFileSystem fileSystem,
            IViewsManager viewsManager,
            IDialogsRunner dialogsRunner,
            IUserSettings userSettings,
            BasicUserSettings basicUserSettings,
            ITaskSchedulingContext taskSchedulingContext,
            IScriptExecutor scriptExecutor,
            ICommandLineHelp commandLineHelp,
            CommandLineSettings commandLineSettings,
            IMainMapContext mainMapContext,
            IThemeProvider themeProvider,
            IMapDataSourceFileRecognizer mapDataSourceFileRecognizer,
            IDocumentationBrowsing documentationBrowsing)
            : base(view, eventAggregator)
        {
            this.commanderView = commanderView;
            this.keyboardHandler = keyboardHandler;
            this.noticeFactory = noticeFactory;
            this.applicationInfo = applicationInfo;
            this.fileSystem = fileSystem;
            this.viewsManager = viewsManager;
            this.dialogsRunner = dialogsRunner;
            this.userSettings = userSettings;
            this.basicUserSettings = basicUserSettings;
            this.taskSchedulingContext = taskSchedulingContext;
            this.scriptExecutor = scriptExecutor;
            this.commandLineHelp = commandLineHelp;
            this.commandLineSettings = commandLineSettings;
            this.mainMapContext = mainMapContext;
            this.themeProvider = themeProvider;
            this.mapDataSourceFileRecognizer = mapDataSourceFileRecognizer;
            this.documentationBrowsing = documentationBrowsing;

            // Handlers are subscribed in the constructor, so they are live before the window is
            // shown.
            this.commanderView.AbortTaskButtonClicked += OnAbortTaskButtonClicked;
            View.BeforeClosed += OnBeforeClosed;
            View.KeyPressed += OnKeyPressed;
            View.FilesDragAndDrop += OnFilesDragAndDrop;
        }

        /// <summary>
        /// When true, ShowIntroNoticeIfFirstTimeUse shows the intro notice on every call, not only
        /// on first use.
        /// </summary>
        public bool FirstTimeUseAlways
        {
            get { return this.firstTimeUseAlways; }
            set { this.firstTimeUseAlways = value; }
        }
        
        /// <summary>
        /// Registers both settings as hidden, with a default of true for the first-time flag, then
        /// reads them. "app.update.obsolete" is read with a default of false but is not added to
        /// this schema.
        /// </summary>
        public void ConsumeSettings(PropertiesSchemaBuilder schemaBuilder, IUserSettings settings)
        {
            schemaBuilder
                .Add<bool>(SettingFirstTimeUse, true).Hidden
                .Add<string>(SettingLastRunVersion).Hidden
                .Finish();

            this.firstTimeUse = settings.Get2<bool>(SettingFirstTimeUse, true);
            this.lastRunVersion = settings.Get<string>(SettingLastRunVersion);
            this.isObsoleteVersion = settings.Get2<bool>("app.update.obsolete", false);
        }
        
        public void PersistSettings(IUserSettings settings)
        {
            settings.SetValue(SettingFirstTimeUse, this.firstTimeUse);
            // Stores the running version as the last-run version. On the next start,
            // ShowReleaseHistoryIfNewVersion compares against it and stays quiet unless the app
            // was upgraded in between.
            settings.SetValue(SettingLastRunVersion, this.applicationInfo.AppVersion.ToString());
            settings.SetValue("app.update.obsolete", this.isObsoleteVersion);
        }
        
        public void HandleEvent(PropertiesEventArgs message)
        {
            // Reacts only when the event carries the "gui.fullscreen" property; other property
            // changes are ignored.
            if (message.HasOneOf("gui.fullscreen"))
            {
                this.ToggleFullScreenMode(message.Properties.GetRequired<bool>("gui.fullscreen"));
            }
        }

        protected override void OnShown(object sender, EventArgs e)
        {
            // Order matters here: the tool views come first, then the welcome page. The map is
            // centered before the map display and its context menu are shown, and the scheduling
            // phase is set last, once all of that is done.
            base.OnShown(sender, e);

            this.viewsManager.ShowView<ApplicationMenuPresenter>();
            this.viewsManager.ShowView<CommanderPresenter>();
            this.viewsManager.ShowView<LocationDisplayPresenter>();
            this.viewsManager.ShowView<ApplicationStatusPresenter>();
            this.viewsManager.ShowView<NoticeboardPresenter>();
            this.viewsManager.ShowView<MapSourcesPresenter>();
            this.viewsManager.ShowView<AppUpdatePresenter>();
            this.ShowOrHideFloatingWindow<PropertiesPresenter>("gui.layout.properties.visible");
            this.ShowOrHideFloatingWindow<AssistantPresenter>("gui.layout.assistant.visible");

            this.ShowWelcomeScreenTheFirstTime();

            IMapNavigator navigator = this.mainMapContext.MainMap.MapProjection.CreateNavigator();
            // When there is no saved LastLocation, the map falls back to the home location.
            MapPosition lastLocation = this.basicUserSettings.LastLocation ?? this.basicUserSettings.HomeLocation;
            navigator.CenterMapOnPoint(new PointD2(lastLocation.X, lastLocation.Y), lastLocation.Zoom);
            if (MaperitiveMainPresenter.log.IsDebugEnabled)
            {
                MaperitiveMainPresenter.log.Debug("Map has been centered on a starting position.");
            }

            this.viewsManager.ShowView<MapDisplayController>();
            this.viewsManager.ShowView<MapContextMenuPresenter>();

            // Help is shown when command-line parsing produced an error or help was explicitly
            // requested; a ShowHelp with no value counts as not requested.
            if (this.commandLineSettings.Error != null || (this.commandLineSettings.ShowHelp.HasValue && this.commandLineSettings.ShowHelp.Value))
            {
                this.ShowCommandLineErrorAndHelp();
            }

            this.taskSchedulingContext.Phase = "GuiBuilt";
        }
        
        private void ShowOrHideFloatingWindow<TPresenter>(string settingVisible) where TPresenter : IScreenPresenter
        {
            // The stored value is unboxed straight to bool, so it must be a non-null boolean or
            // the cast throws.
            if ((bool)this.userSettings.GetValue(settingVisible))
            {
                this.viewsManager.ShowView<TPresenter>();
            }
            else
            {
                this.viewsManager.HideView<TPresenter>();
            }
        }
        
        private void ShowWelcomeScreenTheFirstTime()
        {
            // The flag is set right after the intro page opens, so the page opens only on the
            // first launch that reaches here; a missing flag counts as false.
            if (!this.userSettings.Get2<bool>("app.welcome.shown", false))
            {
                this.documentationBrowsing.OpenDocPage("TwoMinutesIntro.html", true);
                this.userSettings.SetValue("app.welcome.shown", true);
            }
        }
        
        /// <summary>
        /// Ask the script engine to abort the currently executed script
        /// </summary>
        private void OnAbortTaskButtonClicked(object sender, EventArgs e)
        {
            // Nothing happens when no script is running, so clicking abort while idle is ignored.
            if (this.InTaskRunningMode)
            {
                this.scriptExecutor.TellCurrentRunningTaskToStop();
                this.commanderView.IndicateTaskIsAborting();
            }
        }

        private void OnBeforeClosed(object sender, EventArgs e)
        {
            // The stored full-screen flag is set to false. The map's current first two observer
            // parameters and zoom are then saved as LastLocation, which OnShown uses to center the
            // map on the next start.
            if (this.userSettings.GetRequired<bool>("gui.fullscreen"))
            {
                this.userSettings.SetValue("gui.fullscreen", false);
            }
            
            IMapObserver observer = this.mainMapContext.MainMap.MapProjection.Observer;
            this.basicUserSettings.LastLocation = new MapPosition(
                observer.GetParameter<double>(0),
                observer.GetParameter<double>(1),
                observer.GetZoom());
        }

        private void OnFilesDragAndDrop(object sender, EventArgs<IList<string>> e)
        {
            // Each dropped file is handled in turn by its extension, compared case-insensitively.
            // ".mscript" runs as a script, ".mrules" loads and applies a ruleset, ".py" runs as
            // Python, and anything else is tried as a map source. For example, "Alps.MRULES" goes
            // to LoadRenderingRules.
            foreach (string fileName in e.Value)
            {
                string extension = Path.GetExtension(fileName);
                if (string.Compare(extension, ".mscript", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    this.ExecuteScript(fileName);
                }
                else if (string.Compare(extension, ".mrules", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    this.LoadRenderingRules(fileName);
                }
                else if (string.Compare(extension, ".py", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    this.ExecutePythonScript(fileName);
                }
                else
                {
                    this.LoadMapSourceFileIfPossible(fileName);
                }
            }
        }

        private void ExecuteScript(string fileName)
        {
            // The path is wrapped in double quotes so that a name with spaces stays one argument.
            // For example, C:\My Maps\a.mscript becomes run-script "C:\My Maps\a.mscript".
            string scriptToRun = string.Format(CultureInfo.InvariantCulture, "{0} \"{1}\"", "run-script",
                                               fileName);
            this.scriptExecutor.ExecuteCommand(scriptToRun, CommandExecutionFlags.Default);
        }

        private void ExecutePythonScript(string fileName)
        {
            string scriptToRun = string.Format(CultureInfo.InvariantCulture, "{0} \"{1}\"", "run-python",
                                               fileName);
            this.scriptExecutor.ExecuteCommand(scriptToRun, CommandExecutionFlags.Default);
        }

        private void LoadRenderingRules(string fileName)
        {
            // Builds a two-line script: the first line selects the ruleset file and the second
            // applies it. Both lines go to the executor together as one script rather than as a
            // single command.
            string scriptToRun = string.Format(
                CultureInfo.InvariantCulture,
                "{0} location=\"{1}\"{2}{3}", 
                "use-ruleset",
                fileName,
                Environment.NewLine,
                "apply-ruleset");
            this.scriptExecutor.ExecuteScript(new StringScript(scriptToRun));
        }

        private void LoadMapSourceFileIfPossible(string fileName)
        {
            // The recognizer returning null means an unknown type; such files are skipped without
            // any message.
            if (this.mapDataSourceFileRecognizer.RecognizeFile(fileName) == null)
            {
                return;
            }
            
            string scriptToRun = string.Format(
                CultureInfo.InvariantCulture,
                "{0} \"{1}\"",
                "load-source",
                fileName);
            this.scriptExecutor.ExecuteCommand(scriptToRun, CommandExecutionFlags.Default);
        }

        private void OnKeyPressed(object sender, KeyPressedEventArgs e)
        {
            // While a script runs, every key except Escape is left unhandled, and Escape stops the
            // task just as the abort button does.
            if (this.InTaskRunningMode)
            {
                // Only 'Escape' key is reserved while processing script.
                if (e.Key == Keys.Escape)
                {
                    this.scriptExecutor.TellCurrentRunningTaskToStop();
                    this.commanderView.IndicateTaskIsAborting();
                }
            }
            else
            {
                // When we are inputting commands in commander window, we don't need to parse shortcuts
                if (e.Key == Keys.Return && !this.commanderView.IsCommandPromptInFocus)
                {
                    this.commanderView.FocusOnCommandPrompt(true);
                    e.Handled = true;
                    return;
                }

                // Any other key goes to the shortcut handler and is marked handled only when the
                // handler reports that it used it.
                if (this.keyboardHandler.HandleKey(e.Key, string.Empty))
                {
                    e.Handled = true;
                }
            }
        }

        [SuppressMessage("Microsoft.Performance", "CA1800:DoNotCastUnnecessarily")]
        private void ShowCommandLineErrorAndHelp()
        {
            // The parse error, which may be null, is passed with the program name to build the
            // help text.
            string helpText = this.commandLineHelp.GetCommandLineHelp("Maperitive", this.commandLineSettings.Error);
            TextDocument document = new TextDocument("Command Line Help", helpText);
            // The callback receives the created presenter and applies the theme's text font to its
            // text box.
            this.viewsManager.ShowDocument<TextDocumentPresenter>(
                document,
                p =>
                {
                    Theme theme = this.themeProvider.Theme;
                    p.OwnedView.TextBox.SetFont(theme.TextFontFamilyName, theme.TextFontSize, false);
                });
        }
        
        private void ShowIntroNoticeIfFirstTimeUse()
        {
            // firstTimeUse is cleared after the notice is shown, so PersistSettings stores false
            // and the notice does not return unless FirstTimeUseAlways is on.
            if (this.firstTimeUse || this.firstTimeUseAlways)
            {
                INotice notice = this.noticeFactory.CreateIntroNotice();
                notice.Show();
                this.firstTimeUse = false;
            }
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void ShowReleaseHistoryIfNewVersion()
        {
            // No release history is shown on first use. The result depends on whether
            // ShowIntroNoticeIfFirstTimeUse has already cleared firstTimeUse.
            if (this.firstTimeUse)
            {
                return;
            }
            
            bool showReleaseHistory = true;
            // An empty or missing last-run version leaves showReleaseHistory true. For example, if
            // the last run was "1.2.3" and the current version is 1.2.4, then 1.2.4 <= 1.2.3 is
            // false and the history is shown; an equal or older current version hides it.
            if (!string.IsNullOrEmpty(this.lastRunVersion))
            {
                try
                {
                    Version lastVersion = new Version(this.lastRunVersion);
                    if (this.applicationInfo.AppVersion <= lastVersion)
                    {
                        // No new version was installed.
                        showReleaseHistory = false;
                    }
                }
                catch (Exception e)
                {
                    // A malformed version string makes the Version constructor throw; the warning
                    // is logged and showReleaseHistory stays true.
                    log.Warn("ShowReleaseHistoryIfNewVersion failed", e);
                }
            }

            if (showReleaseHistory)
            {
                string releaseHistory = this.LoadReleaseHistory();
                // A missing or empty ReleaseHistory.txt means no document is opened.
                if (!string.IsNullOrEmpty(releaseHistory))
                {
                    TextDocument document = new TextDocument("Release History", releaseHistory);
                    this.viewsManager.ShowDocument<TextDocumentPresenter>(
                        document,
                        p =>
                        {
                            Theme theme = this.themeProvider.Theme;
                            // The release history gets a khaki background, unlike the command-line
                            // help, which only sets the font.
                            p.OwnedView.TextBox.BackgroundColor = Color.Khaki.ToArgb();
                            p.OwnedView.TextBox.SetFont(theme.TextFontFamilyName, theme.TextFontSize, false);
                        });
                }
            }
        }

        private string LoadReleaseHistory()
        {
            string releaseHistoryFile = this.applicationInfo.GetAppDirectoryPath("ReleaseHistory.txt");
            // Returns null when ReleaseHistory.txt is not in the application directory.
            if (this.fileSystem.DoesFileExist(releaseHistoryFile))
            {
                return this.fileSystem.ReadFileAsString(releaseHistoryFile);
            }
            
            return null;
        }
        
        private void ToggleFullScreenMode(bool fullScreenModeOn)
        {
            this.View.ToggleFullScreenMode(fullScreenModeOn);
        }
    }
}
#pragma warning restore 612
