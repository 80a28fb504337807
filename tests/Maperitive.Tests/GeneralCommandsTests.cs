using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;

namespace Maperitive.Tests
{
    /// <summary>
    /// The general commands run from a script by Maperitive.Console.
    /// </summary>
    public class GeneralCommandsTests
    {
        /// <summary>
        /// Each Fact runs its script in a separate console run, and checks the log the run collects
        /// in Output.
        /// </summary>
        [Fact]
        public void HelpPointsToHelpCommands()
        {
            using (var run = new ConsoleRun().Script("help"))
            {
                Assert.Contains("'help-commands' command", run.Output);
            }
        }

        [Fact]
        public void HelpCommandsListsAndFiltersCommands()
        {
            using (var run = new ConsoleRun().Script("help-commands zoom-"))
            {
                // Only commands matching the "zoom-" filter are listed, so names without it, such
                // as dump-pos and run-python, must be absent.
                Assert.Contains("zoom-in: zooms in", run.Output);
                Assert.Contains("zoom-out: zooms out", run.Output);
                Assert.DoesNotContain("dump-pos", run.Output);
                Assert.DoesNotContain("run-python", run.Output);
            }
        }

        [Fact]
        public void HelpCommandsDescribesOneCommandInDetail()
        {
            using (var run = new ConsoleRun().Script("help-commands move-pos"))
            {
                // A full command name gives the detailed form, with a Parameters section, instead
                // of a one-line listing.
                Assert.Contains("move-pos: moves the map to a new position", run.Output);
                Assert.Contains("Parameters:", run.Output);
                Assert.Contains("zoom: zoom", run.Output);
            }
        }

        [Fact]
        public void SettingsCanBeListedSetAndToggled()
        {
            using (var run = new ConsoleRun().Script(
                "list-settings display", "set-setting name=gui.fullscreen value=true", "toggle-setting name=gui.fullscreen",
                "set-setting name=display.ppi value=abc"))
            {
                // The "display" filter lists only display settings, so the gui.fullscreen entry
                // must not appear.
                Assert.Contains("display.ppi (single) = \"100\"", run.Output);
                Assert.DoesNotContain("gui.fullscreen (boolean)", run.Output);
                // The setting was set to true just before, so the toggle reports False.
                Assert.Contains("Setting user setting 'gui.fullscreen' value to False", run.Output);
                Assert.Contains("Invalid value 'abc' for user setting 'display.ppi'", run.Output);
                // The bad ppi value is the script's last line, so every earlier line has already
                // run when the script fails with exit code 1.
                Assert.Equal(1, run.ExitCode);
            }
        }

        [Fact]
        public void SetSettingRefusesANonBooleanForABooleanSetting()
        {
            using (var run = new ConsoleRun().Script("set-setting name=map.decoration.grid value=notabool"))
            {
                // "Failed" follows the message directly, so the script stops on this line.
                Assert.Contains("Invalid value 'notabool' for user setting 'map.decoration.grid' (boolean)\nFailed", run.Output);
                Assert.Equal(1, run.ExitCode);
            }
        }

        [Fact]
        public void ListFontsFiltersFontNames()
        {
            using (var run = new ConsoleRun().Script("list-fonts Sans"))
            {
                // Font names are the three-space-indented lines right after the echoed ">
                // list-fonts" line. The first unindented line ends them.
                var fontLines = run.Output.Split('\n').SkipWhile(l => !l.StartsWith("> list-fonts")).Skip(1).TakeWhile(l => l.StartsWith("   "));
                // Assert.All passes on an empty sequence, so this check keeps the filter test from
                // passing with no fonts listed.
                Assert.NotEmpty(fontLines);
                Assert.All(fontLines, l => Assert.Contains("Sans", l));
            }
        }

        [Fact]
        public void PauseWaits()
        {
            using (var run = new ConsoleRun().Script("pause 10"))
            {
                Assert.Contains("Pausing for 10 ms", run.Output);
            }
        }

        [Fact]
        public void CurrentDirectoryCommandsResolveRelativeFiles()
        {
            using (var run = new ConsoleRun())
            {
                // change-dir needs the folder to exist before the script runs.
                Directory.CreateDirectory(run.PathOf("sub"));
                // a.txt is written inside sub, b.txt after returning with "..", and c.txt after
                // use-script-dir resets the current folder to the run's folder, even from sub.
                run.Script(
                    "use-script-dir", "change-dir sub", "export-command-history file=a.txt",
                    "change-directory ..", "export-command-history file=b.txt",
                    "change-dir sub", "use-script-dir", "export-command-history file=c.txt");
                Assert.True(File.Exists(run.PathOf("sub/a.txt")));
                Assert.True(File.Exists(run.PathOf("b.txt")));
                Assert.True(File.Exists(run.PathOf("c.txt")));
            }
        }

        [Fact]
        public void FileListIsSavedAndLoaded()
        {
            // The list saved holds only the exported history file, not list.txt itself. Loading it
            // back reports that one entry.
            using (var run = new ConsoleRun().Script(
                "use-script-dir", "clear-command-history", "export-command-history file=history.txt", "save-file-list file=list.txt", "load-file-list file=list.txt"))
            {
                Assert.Equal(new[] { run.PathOf("history.txt") }, File.ReadAllLines(run.PathOf("list.txt")));
                // The history was cleared just before the export, so the file holds at most line
                // ends.
                Assert.Equal(string.Empty, File.ReadAllText(run.PathOf("history.txt")).Trim());
                Assert.Contains("Read 1 files in the list", run.Output);
            }
        }

        [Theory]
        [InlineData("zoom", "zoom")]
        [InlineData("move-pos x=10", "y")]
        [InlineData("load-source", "file")]
        public void ArgumentsNotMarkedOptionalAreRequired(string line, string argument)
        {
            using (var run = new ConsoleRun().Script(line))
            {
                Assert.Contains("Script parsing error (line 1): Argument '" + argument + "' is missing\nFailed", run.Output);
                Assert.Equal(1, run.ExitCode);
            }
        }

        [Fact]
        public void MovePosAndDumpPos()
        {
            using (var run = new ConsoleRun().Script("move-pos x=15.6 y=46.5 zoom=12", "dump-pos"))
            {
                Assert.Contains("lon=15.6, lat=46.5, zoom=12", run.Output);
            }
        }

        [Fact]
        public void ZoomCommandsChangeTheZoom()
        {
            using (var run = new ConsoleRun().Script("zoom 10", "zoom-in", "dump-pos", "zoom-out", "dump-pos", "zoom-map-scale 25000", "dump-pos"))
            {
                // The trailing "\n" keeps "zoom=10.1" from also matching the "zoom=10" check
                // below. zoom-in and zoom-out change the zoom by 0.1 each.
                Assert.Contains("lon=15.5932, lat=46.5172, zoom=10.1\n", run.Output);
                Assert.Contains("lon=15.5932, lat=46.5172, zoom=10\n", run.Output);
                Assert.Contains("zoom=14.05", run.Output);
            }
        }

        [Fact]
        public void MoveScreenPosMovesByViewFractions()
        {
            using (var run = new ConsoleRun().Script("move-pos x=0 y=0 zoom=2", "move-screen-pos x=0.5", "dump-pos"))
            {
                // 175.78125 is 360 × 500 / 1024. At zoom 2 the world is 4 × 256 = 1024 pixels
                // wide, so half a view 1000 pixels wide moves the map 500 pixels east.
                Assert.Contains("lon=175.78125, lat=0, zoom=2", run.Output);
            }
        }

        [Fact]
        public void GoHomeReturnsToTheSetHome()
        {
            // set-home stores the view as it is at that moment; go-home restores it after the
            // later move.
            using (var run = new ConsoleRun().Script("move-pos x=10 y=20 zoom=9", "set-home", "move-pos x=0 y=0 zoom=3", "go-home", "dump-pos"))
            {
                Assert.Contains("lon=10, lat=20, zoom=9", run.Output);
            }
        }

        [Fact]
        public void HelpKeyboardListsShortcuts()
        {
            using (var run = new ConsoleRun().Script("help-keyboard"))
            {
                Assert.Contains("Ctrl+H (global): go-home", run.Output);
            }
        }

        [Fact]
        public void GoDocsInTheDesktopProgramOpensTheShippedPage()
        {
            using (var run = new ConsoleRun())
            {
                // This shell script takes the name xdg-open and appends every address it is handed
                // to opened.txt, so the test can read what go-docs asked to open.
                File.WriteAllText(run.PathOf("xdg-open"), "#!/bin/sh\necho \"$1\" >> " + run.PathOf("opened.txt") + "\n");
                // WriteAllText makes a file without execute permission, and WaitForExit makes sure
                // chmod has finished before go-docs runs.
                Process.Start("chmod", "+x " + run.PathOf("xdg-open")).WaitForExit();
                run.Desktop("go-docs");
                string[] pages = File.ReadAllLines(run.PathOf("opened.txt"));
                Assert.Contains(pages, p => p.EndsWith("/Docs/default.html", StringComparison.Ordinal));
                // Each recorded address must be a file: URI of an existing page whose title names
                // Maperitive.
                Assert.All(pages, p => Assert.Contains("<title>Maperitive", File.ReadAllText(new Uri(p).LocalPath)));
            }
        }

        [Fact]
        public void DumpEntrailsCountsTheChestsComponents()
        {
            using (var run = new ConsoleRun().Script("dump-entrails", "move-pos x=10 y=20", "dump-entrails"))
            {
                Assert.Contains("Active components:", run.Output);
                // The second dump-entrails still counts the first one, so command instances stay
                // among the active components after they finish.
                Assert.Contains("Karta.Map : 1", run.Output);
                Assert.Contains("Maperitive.Commands.MovePositionCommand : 1", run.Output);
                Assert.Contains("Maperitive.Commands.DumpEntrailsCommand : 2", run.Output);
            }
        }
    }
}
