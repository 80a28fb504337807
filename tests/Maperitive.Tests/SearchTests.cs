/*
 * Loads sample.osm through MapRun and checks what the search commands print and how they move the
 * view or highlight results. find fills a result list, and find-next and find-prev step through
 * it, focusing one element at a time and zooming to it. get-info and list-viewpoints read the
 * focused element, zoom-selection reads the results, and clear-results empties the list along with
 * its highlight.
 */
using System.Drawing;
using System.IO;
using System.Linq;
using Xunit;

namespace Maperitive.Tests
{
    /// <summary>
    /// The search commands run from a script by Maperitive.Console on sample.osm (cafes: nodes 1 and 3, Main Street: way 100).
    /// </summary>
    public class SearchTests
    {
        private static ConsoleRun Search(params string[] lines)
        {
            // Every search test starts with sample.osm loaded before its own lines.
            return MapRun.New().Map(new[] { "load-source sample.osm" }.Concat(lines).ToArray());
        }

        private static bool IsHighlighted(string bitmapFile, int x, int y)
        {
            using (var bitmap = new Bitmap(bitmapFile))
            {
                Color color = bitmap.GetPixel(x, y);
                // A highlighted result shows as a magenta pixel: strong red and blue with little
                // green.
                return color.R > 200 && color.G < 60 && color.B > 200;
            }
        }

        [Fact]
        public void FindReportsWhatItFoundAndHighlightsIt()
        {
            // f is accepted as a short form of find. The view is then centred on cafe node 1, so
            // pixel 502, 502 next to the centre falls on its highlight.
            using (var run = Search(
                "find natural=water", "f highway=residential", "find amenity=cafe", "move-pos x=15.001 y=46.001 zoom=17", "export-bitmap file=map.png"))
            {
                Assert.Contains("Looking for 'natural=water'\n   Found 1 polygons\n", run.Output);
                Assert.Contains("Found 1 polyline segments (mergable into 1 polylines)\n", run.Output);
                Assert.Contains("Found 2 points\n", run.Output);
                Assert.True(IsHighlighted(run.PathOf("map.png"), 502, 502));
            }
        }

        [Fact]
        public void FindSaysWhenNothingMatchesOrTheQueryIsWrong()
        {
            using (var run = Search("find foo=bar", "find highway="))
            {
                Assert.Contains("Looking for 'foo=bar'\n   Nothing found.", run.Output);
                // Column 9 is just past 'highway=', where the empty tag value is reported.
                Assert.Contains("line 1, column 9: tag value expected", run.Output);
                Assert.Contains("Script execution error (line 5): Syntax error in the specification definition", run.Output);
            }

            using (var run = new ConsoleRun().Script("find amenity=cafe"))
            {
                // Without any loaded map source, find has nothing to search.
                Assert.Contains("There are no queryable map sources loaded.", run.Output);
            }
        }

        [Fact]
        public void FindHereLooksOnlyInTheGeometryBounds()
        {
            using (var run = Search(
                "move-pos x=15.001 y=46.001 zoom=19", "find-here amenity=cafe", "list-results",
                "set-geo-bounds 15.002,46.002,15.004,46.004", "find-here amenity=cafe", "list-results"))
            {
                Assert.Contains("Found 1 points\n> list-results\n   node (id=1) ('amenity'='cafe', 'name'='Cafe')\n   Total", run.Output);
                Assert.Contains("Found 1 points\n> list-results\n   node (id=3) ('amenity'='cafe')\n   Total", run.Output);
            }
        }

        [Fact]
        public void FindNextZoomsToEachResultInTurn()
        {
            // find-next before any find has nothing to show. After find it visits node 1 and then
            // node 3, and a third call runs past the end.
            using (var run = Search("find-next", "find amenity=cafe", "find-next", "dump-pos", "find-next", "dump-pos", "find-next"))
            {
                Assert.Contains("> find-next\n   No objects to show", run.Output);
                Assert.Contains("lon=15.001, lat=46.001", run.Output);
                Assert.Contains("lon=15.003, lat=46.003", run.Output);
                Assert.Contains("> find-next\n   Reached the end of the list", run.Output);
            }
        }

        [Fact]
        public void FindPrevGoesBackToTheEarlierResult()
        {
            using (var run = Search("find amenity=cafe", "find-next", "find-next", "find-prev", "dump-pos", "find-prev"))
            {
                // Each find-prev zooms to the element it moves to, as the echoed zoom-selection
                // before dump-pos shows.
                Assert.Contains("> find-prev\n> zoom-selection\n> dump-pos\n   lon=15.001, lat=46.001", run.Output);
                Assert.Contains("> find-prev\n   Reached the beginning of the list", run.Output);
            }
        }

        [Fact]
        public void ListResultsWritesEachElementWithItsLength()
        {
            using (var run = MapRun.New())
            {
                File.WriteAllText(run.PathOf("route.osm"), "<osm version='0.6'><node id='1' lat='46' lon='15'/><node id='2' lat='46' lon='15.002'/>"
                    + "<node id='3' lat='46' lon='15.008'/><way id='10'><nd ref='1'/><nd ref='2'/></way><way id='11'><nd ref='2'/><nd ref='3'/></way>"
                    + "<relation id='20'><member type='way' ref='10' role=''/><member type='way' ref='11' role=''/><tag k='route' v='hiking'/></relation></osm>");
                // route.osm holds a hiking relation of two ways along latitude 46, spanning 0.002°
                // of longitude (about 155 m) and 0.006° (about 464 m). list-results writes the
                // relation once per member way with that way's length, and the total is 619 m.
                run.Map("list-results", "load-source sample.osm", "find highway=residential", "list-results", "load-source route.osm", "find route=hiking", "list-results");
                Assert.Contains("> list-results\n   No objects to show", run.Output);
                Assert.Contains("   way (id=100) ('highway'='residential', 'name'='Main Street', length=271 m)\n   Total length=271 m", run.Output);
                Assert.Contains("   relation (id=20) ('route'='hiking', length=155 m)\n   relation (id=20) ('route'='hiking', length=464 m)\n   Total length=619 m", run.Output);
            }
        }

        [Fact]
        public void GetInfoWritesTheFocusedElement()
        {
            using (var run = Search("find highway=residential", "get-info", "find-next", "get-info"))
            {
                Assert.Contains("None of the objects is in focus", run.Output);
                // get-info needs an element in focus. After find alone nothing is focused;
                // find-next then focuses the way, whose exact length is 271.08 m.
                Assert.Contains("   way (id=100)\n   Tags:\n      'highway' = 'residential'\n      'name' = 'Main Street'\n   Properties:\n      length = 271.08", run.Output);
            }
        }

        [Fact]
        public void ClearResultsForgetsTheResultsAndTheHighlight()
        {
            using (var run = Search("find amenity=cafe", "clear-results", "list-results", "move-pos x=15.001 y=46.001 zoom=17", "export-bitmap file=map.png"))
            {
                Assert.Contains("> list-results\n   No objects to show", run.Output);
                // After clear-results, the view that shows the highlight in the find test has no
                // magenta pixel.
                Assert.False(IsHighlighted(run.PathOf("map.png"), 502, 502));
            }
        }

        [Fact]
        public void ZoomSelectionZoomsToTheResults()
        {
            using (var run = Search("zoom-selection", "find highway=residential", "zoom-selection", "dump-pos"))
            {
                Assert.Contains("Nothing is selected so nothing to zoom into", run.Output);
                // After zooming to Main Street, dump-pos reports the view centre 15.002, 46.002.
                Assert.Contains("lon=15.002, lat=46.002", run.Output);
            }
        }

        [Fact]
        public void ListViewpointsWritesTheScreenPointsOfTheFocusedLine()
        {
            using (var run = Search("list-viewpoints", "find amenity=cafe", "find-next", "list-viewpoints", "find highway=residential", "find-next", "list-viewpoints"))
            {
                Assert.Contains("> list-viewpoints\n   No objects to show", run.Output);
                // A focused point yields no viewpoints: list-viewpoints prints nothing before the
                // next command's echo.
                Assert.Contains("> zoom-selection\n> list-viewpoints\n> find", run.Output);
                // Skips the echoed find line and the five lines after it to reach the focused
                // way's viewpoint rows, each indented by three spaces.
                string[] points = run.Output.Split('\n').SkipWhile(l => l != "> find highway=residential").Skip(6).TakeWhile(l => l.StartsWith("   ")).ToArray();
                Assert.Equal(3, points.Length);
                // The way has three viewpoints, and the middle one sits at the view centre 500,
                // 500.
                Assert.StartsWith("   500, 500", points[1]);
            }
        }
    }
}
