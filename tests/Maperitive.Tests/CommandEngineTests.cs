using System.IO;
using Xunit;

namespace Maperitive.Tests
{
    /// <summary>
    /// Maperitive.Console's command line and the command engine: parsing script lines into commands and their errors.
    /// </summary>
    public class CommandEngineTests
    {
        [Fact]
        public void HelpOptionPrintsUsage()
        {
            using (var run = new ConsoleRun().Args("-help"))
            {
                Assert.Equal(0, run.ExitCode);
                Assert.Contains("USAGE:", run.Output);
                Assert.Contains("-vw|-viewwidth", run.Output);
            }
        }

        [Fact]
        public void UnknownOptionFails()
        {
            using (var run = new ConsoleRun().Args("-bogus"))
            {
                Assert.Equal(1, run.ExitCode);
                Assert.Contains("Unrecognized option '-bogus'", run.Output);
            }
        }

        [Fact]
        public void ViewSizeOptionsResizeTheView()
        {
            using (var run = new ConsoleRun())
            {
                File.WriteAllText(run.PathOf("s.mscript"), "move-pos x=0 y=0 zoom=0\ndump-bounds\n");
                run.Args("-vw=256", "-vh=128", run.PathOf("s.mscript"));
                Assert.Contains("Setting the map view size to 256x128 pixels.", run.Output);
                Assert.Contains("minX = -180, minY = -66.51", run.Output);
                Assert.Contains("maxX = 180, maxY = 66.51", run.Output);
            }
        }

        [Fact]
        public void DefaultScriptOptionRunsTheDefaultScriptFirst()
        {
            using (var run = new ConsoleRun())
            {
                File.WriteAllText(run.PathOf("s.mscript"), "list-rulesets\n");
                run.Args("-defscr", run.PathOf("s.mscript"));
                Assert.Equal(0, run.ExitCode);
                Assert.InRange(run.Output.IndexOf("> use-ruleset alias=default"), 0, run.Output.IndexOf("> list-rulesets"));
            }
        }

        [Fact]
        public void UnknownCommandStopsTheScript()
        {
            using (var run = new ConsoleRun().Script("dump-pos", "nosuch-command", "dump-pos"))
            {
                Assert.Equal(1, run.ExitCode);
                Assert.Contains("Script parsing error (line 2): Command 'nosuch-command' not recognized", run.Output);
                Assert.Contains("Failed", run.Output);
                Assert.Single(System.Text.RegularExpressions.Regex.Matches(run.Output, "lon="));
            }
        }

        [Fact]
        public void BadArgumentValueStopsTheScript()
        {
            using (var run = new ConsoleRun().Script("move-pos x=abc y=1"))
            {
                Assert.Equal(1, run.ExitCode);
                Assert.Contains("Invalid value 'abc' for argument 'x'", run.Output);
            }
        }

        [Fact]
        public void CommentsAndQuotedDefaultArgumentsAreParsed()
        {
            using (var run = new ConsoleRun())
            {
                Directory.CreateDirectory(run.PathOf("a dir"));
                File.WriteAllText(run.PathOf("a dir/nested.mscript"), "dump-pos\n");
                run.Script("// a comment", "run-script \"" + run.PathOf("a dir/nested.mscript") + "\"");
                Assert.Equal(0, run.ExitCode);
                Assert.Contains("      lon=15.5932, lat=46.5172, zoom=14", run.Output);
                Assert.Contains("Finished successfully", run.Output);
            }
        }
    }
}
