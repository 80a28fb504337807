/*
 * Registers the console's service implementations in the chest. The application shell, command
 * log, error reporter, executor factory and command-line parser are console types. GUI-facing
 * interfaces such as the map display, the main view, the desktop and mail get dummy
 * implementations so that shared components can still resolve them without a window.
 */
using Karta.Extensibility;
using Karta.Infrastructure;

using Maperitive.CommandLine;
using Maperitive.Console.DummyImplementations;
using Maperitive.Gui.Services;
using Maperitive.Gui.Views;
using Maperitive.Processing;
using Maperitive.PythonScripting;
using Maperitive.Scripting;
using Maperitive.Services;
using Maperitive.Updating;

using Deska.Infrastructure;

using Brejc.Common.Resources;

using TreasureChest;

namespace Maperitive.Console
{
    public class MaperitiveConsoleShellExtension : ChestExtensionBase
    {
        public override void Initialize(IChestMaster chest)
        {
            base.Initialize(chest);
            // ConsoleTaskExecutionContext is registered under its concrete type, which is exactly
            // what the shell's constructor requests. The parser is the only transient
            // registration, and Program fetches it once inside a using block to parse the
            // arguments.
            chest.Add<IApplicationShell, MaperitiveConsoleApplicationShell>()
                .Add<IAppUpdatesInfoFetcher, DummyAppUpdatesInfoFetcher>()
                .Add<ICommanderView, DummyCommanderView>()
                .Add<ICommandLineHelp>()
                .Add<ICommandLog, ConsoleCommandLog>()
                .Add<ConsoleTaskExecutionContext>()
                .Add<IDocumentationBrowsing, DummyDocumentationBrowsing>()
                .Add<IErrorReporter, ConsoleErrorReporter>()
                .Add<IKeyboardShortcutsProvider, MaperitiveShortcutsProvider>()
                .Add<IMailService, DummyMailService>()
                .Add<Karta.IMapDisplay, DummyMapDisplay>()
                .Add<Karta.MapControlling.IMapDisplayController, DummyMapDisplayController>()
                .Add<IMaperitiveDesktop, DummyMaperitiveDesktop>()
                .Add<IMaperitiveMainView, DummyMaperitiveMainView>()
                .Add<MaperitivePythonOutputStream>()
                .Add<IPythonOutput, MaperitivePythonOutput>()
                .Add<IRecentScriptsHistory, DummyRecentScriptsHistory>()
                .Add<ITaskSensitiveExecutorFactory, ConsoleTaskExecutorFactory>()
                .Add<ITextDictionary, SimpleTextDictionary>()
                .AddTransient<ICommandLineParser, ConsoleCommandLineParser>();
        }
    }
}
