/*
 * Drives ruleset commands through Maperitive.Console scripts and checks the listed rulesets, error
 * messages, saved map scripts and exported corner colours. Tests that need their own rules file
 * write the Rules text into the run's folder before scripting it. Tests that register such a file
 * by location remove it again within the same run.
 */
using System;
using System.Drawing;
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

namespace Maperitive.Tests
{
    /// <summary>
    /// Rulesets run from a script by Maperitive.Console.
    /// </summary>
    public class RulesetsTests
    {
        private const string Rules = "features\n\tareas\n\t\tforest : landuse=forest\nproperties\n\tmap-background-color : #FF0000\n"
            + "rules\n\ttarget : forest\n\t\tdefine\n\t\t\tfill-color : #00FF00\n\t\tdraw : fill\n";

        /// <summary>
        /// Ends with a separator so that file names can be appended to form the paths list-rulesets
        /// prints.
        /// </summary>
        private static readonly string RulesDir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Rules") + Path.DirectorySeparatorChar;

        [Fact]
        public void ListRulesetsShowsTheBuiltInRulesets()
        {
            using (var run = new ConsoleRun().Script("use-ruleset alias=default", "list-rulesets"))
            {
                // The five built-in rulesets are listed in this order, so index 2 in later tests
                // refers to wireframe.
                Assert.Contains("   1: " + RulesDir + "Default.mrules (default) - ACTIVE\n   2: " + RulesDir + "Wireframe.mrules (wireframe)\n   3: "
                    + RulesDir + "GoogleMaps.mrules (googlemaps)\n   4: " + RulesDir + "Hiking.mrules (hiking)\n   5: " + RulesDir + "urbanight.mrules (urbanight)\n", run.Output);
            }
        }

        [Fact]
        public void UseRulesetActivatesARulesetByAliasIndexOrLocation()
        {
            using (var run = new ConsoleRun())
            {
                File.WriteAllText(run.PathOf("my.mrules"), Rules);
                // Activates a ruleset in each of the three ways in turn and lists after each one,
                // so every activation leaves its own ACTIVE line. The registered file is removed
                // at the end.
                run.Script(
                    "use-script-dir", "use-ruleset alias=hiking", "list-rulesets", "use-ruleset index=2", "list-rulesets",
                    "use-ruleset location=my.mrules as-alias=mine", "list-rulesets", "remove-ruleset alias=mine");
                Assert.Contains("4: " + RulesDir + "Hiking.mrules (hiking) - ACTIVE", run.Output);
                Assert.Contains("2: " + RulesDir + "Wireframe.mrules (wireframe) - ACTIVE", run.Output);
                Assert.Contains(": " + run.PathOf("my.mrules") + " (mine) - ACTIVE", run.Output);
            }
        }

        [Theory]
        [InlineData("use-ruleset alias=nope", "Unknown ruleset alias")]
        [InlineData("use-ruleset index=99", "Ruleset index is out of range")]
        [InlineData("use-ruleset alias=default as-alias=mine", "You cannot change the alias for a built-in ruleset")]
        [InlineData("use-ruleset location=missing.mrules", "Could not load rules: Could not find file")]
        [InlineData("use-ruleset location=bad.mrules", "Rendering rules could not be parsed")]
        [InlineData("remove-ruleset alias=default", "Built-in rulesets cannot be removed")]
        [InlineData("remove-ruleset location=/nowhere/x.mrules", "Ruleset with location '/nowhere/x.mrules' is not registered")]
        public void RulesetCommandsRefuseWrongRulesets(string line, string error)
        {
            using (var run = new ConsoleRun())
            {
                File.WriteAllText(run.PathOf("bad.mrules"), Rules.Replace("draw : fill", "draw : fil"));
                run.Script("use-script-dir", line);
                Assert.Contains("Script execution error (line 2): " + error, run.Output);
                if (line.StartsWith("use-ruleset location="))
                {
                    // The tenth line of bad.mrules is two tabs followed by the broken draw line,
                    // so the unknown type starts at column 3. A missing file's error names the
                    // file.
                    Assert.Contains(line.Contains("bad") ? "line 10, column 3: Unknown draw type 'fil'" : "missing.mrules", run.Output);
                    // Takes the file name after the first '=' and deregisters that path, even
                    // though loading it failed.
                    run.Script("remove-ruleset location=" + run.PathOf(line.Substring(line.IndexOf('=') + 1)));
                }
            }
        }

        [Theory]
        [InlineData("use-ruleset alias=default index=1", "Only one of ruleset identification arguments can be specified")]
        [InlineData("remove-ruleset", "One of ruleset identification arguments needs to be specified")]
        public void RulesetCommandsNeedOneRulesetIdentification(string line, string error)
        {
            using (var run = new ConsoleRun().Script(line))
            {
                Assert.Contains("Script parsing error (line 1): " + error, run.Output);
            }
        }

        [Fact]
        public void RemoveRulesetDeregistersTheRuleset()
        {
            using (var run = new ConsoleRun())
            {
                File.WriteAllText(run.PathOf("my.mrules"), Rules);
                File.WriteAllText(run.PathOf("other.mrules"), Rules);
                // other.mrules is activated last and stays ACTIVE after mine is removed. Removing
                // it as well makes the second listing show the default ruleset as active again.
                run.Script("use-script-dir", "use-ruleset location=my.mrules as-alias=mine", "use-ruleset location=other.mrules", "remove-ruleset alias=mine", "list-rulesets",
                    "remove-ruleset location=" + run.PathOf("other.mrules"), "list-rulesets");
                Assert.DoesNotContain("(mine)", run.Output);
                Assert.Matches(@" \d+: " + Regex.Escape(run.PathOf("other.mrules")) + " - ACTIVE\n", run.Output);
                Assert.Contains("   1: " + RulesDir + "Default.mrules (default) - ACTIVE\n", run.Output);
            }
        }

        [Fact]
        public void ReloadRulesetParsesTheRulesFileAgain()
        {
            using (var run = MapRun.New())
            {
                File.WriteAllText(run.PathOf("my.mrules"), Rules);
                run.Map(
                    "use-ruleset location=my.mrules", "load-source sample.osm", "export-bitmap file=before.png width=20",
                    MapRun.SwapScript(run, "my.mrules", "#FF0000", "#0000FF"), "export-bitmap file=unchanged.png width=20",
                    "reload-ruleset", "export-bitmap file=after.png width=20", "remove-ruleset location=" + run.PathOf("my.mrules"));
                // The corner pixel shows the map background colour. It is red as loaded, still red
                // after the file changes, and blue only once reload-ruleset parses the file again.
                Assert.Equal(Color.Red.ToArgb(), CornerColor(run.PathOf("before.png")));
                Assert.Equal(Color.Red.ToArgb(), CornerColor(run.PathOf("unchanged.png")));
                Assert.Equal(Color.Blue.ToArgb(), CornerColor(run.PathOf("after.png")));
            }
        }

        [Fact]
        public void ApplyRulesetSetsTheActiveRulesOnSources()
        {
            // apply-ruleset index=2 applies the active wireframe ruleset to the second source
            // only, so the saved script switches rulesets between the two loads. Without an index
            // it applies to both sources, and one use-ruleset line precedes them.
            using (var run = MapRun.New().Map(
                "load-source sample.osm", "load-source roads.shp", "use-ruleset alias=wireframe", "apply-ruleset index=2", "save-map-script file=one.mscript",
                "apply-ruleset", "save-map-script file=all.mscript"))
            {
                Assert.Equal(
                    new[] { "use-ruleset alias=\"default\"", "load-source \"sample.osm\"", "use-ruleset alias=\"wireframe\"", "load-source \"roads.shp\"" },
                    File.ReadAllLines(run.PathOf("one.mscript")));
                Assert.Equal(
                    new[] { "use-ruleset alias=\"wireframe\"", "load-source \"sample.osm\"", "load-source \"roads.shp\"" },
                    File.ReadAllLines(run.PathOf("all.mscript")));
            }
        }

        [Fact]
        public void HelpPropertiesDescribesTheRenderingProperties()
        {
            using (var run = new ConsoleRun().Script("help-properties"))
            {
                // Each property line gives the name, the value type, the global or local scope,
                // and a description.
                Assert.Contains("   fill-color (color, local): color used to fill areas\n", run.Output);
                Assert.Contains("   map-background-color (color, global): color of the map background\n", run.Output);
            }
        }

        private static int CornerColor(string file)
        {
            using (var bitmap = new Bitmap(file))
            {
                // Compared as full ARGB values, so the corner must also be opaque to equal
                // Color.Red or Color.Blue.
                return bitmap.GetPixel(0, 0).ToArgb();
            }
        }
    }
}
