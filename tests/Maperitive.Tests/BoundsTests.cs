/*
 * Runs map scripts through Maperitive.Console and matches the exact text the commands print: the
 * "> " echo of each command, results indented by three spaces, positions and bounds. MapRun.New()
 * runs start with sample.osm and walk.gpx loadable by name, and ConsoleRun has no sources. Each
 * run is disposed by its using block.
 */
using System.IO;
using Xunit;

namespace Maperitive.Tests
{
    /// <summary>
    /// The view, geometry bounds, printing bounds and paper run from a script by Maperitive.Console.
    /// </summary>
    public class BoundsTests
    {
        [Fact]
        public void ZoomAllShowsEverySource()
        {
            using (var run = MapRun.New().Map("load-source sample.osm", "load-source walk.gpx", "zoom-all", "dump-pos"))
            {
                // The centre longitude 15.3105 lies outside sample.osm's own 15.001 to 15.008
                // range, so walk.gpx widens the zoomed area.
                Assert.Contains("lon=15.3105, lat=46.256090565, zoom=10.885213152", run.Output);
            }
        }

        [Fact]
        public void ZoomSourceShowsTheSource()
        {
            using (var run = MapRun.New().Map("load-source sample.osm", "load-source walk.gpx", "zoom-source index=1", "dump-pos", "zoom-source index=3"))
            {
                // Source indexes start at 1, so index=1 is sample.osm: lon 15.0045 is the midpoint
                // of 15.001 and 15.008. With only two sources, index 3 gives an error.
                Assert.Contains("lon=15.0045, lat=46.005000145, zoom=16.883311546", run.Output);
                Assert.Contains("There is no map source with an index 3", run.Output);
            }
        }

        [Fact]
        public void ZoomBoundsShowsTheGivenOrTheGeometryBounds()
        {
            using (var run = new ConsoleRun().Script("zoom-bounds bounds=15,46,16,47", "dump-pos", "set-geo-bounds 1,2,3,4", "zoom-bounds", "dump-pos"))
            {
                // With bounds=15,46,16,47 the longitude is the plain midpoint 15.5, while the
                // latitude 46.5023 is not the plain midpoint 46.5. With no argument, the geometry
                // bounds 1,2,3,4 give lon 2.
                Assert.Contains("lon=15.5, lat=46.502299113, zoom=9.904446922", run.Output);
                Assert.Contains("lon=2, lat=3.000457402, zoom=9.441229931", run.Output);
            }
        }

        [Fact]
        public void SetGeoBoundsSetsTheGivenBoundsOrTheView()
        {
            using (var run = new ConsoleRun().Script(
                "move-pos x=15 y=46 zoom=12", "dump-geo-bounds", "set-geo-bounds 15,46,15.5,46.5", "dump-geo-bounds", "set-geo-bounds", "dump-geo-bounds"))
            {
                // The view at zoom 12 spans 0.34332275390625 degrees of longitude, which is
                // exactly 1000 × 360 / (256 × 2^12): a 1000-pixel-wide view. dump-geo-bounds
                // prints this view until bounds are set, and a bare set-geo-bounds copies it.
                const string View = "14.8283386230469,45.8806254831126,15.1716613769531,46.1191175203342\n";
                Assert.Contains("> dump-geo-bounds\n   " + View, run.Output);
                Assert.Contains("Setting the geometry bounds to 15,46,15.5,46.5\n> dump-geo-bounds\n   15,46,15.5,46.5\n", run.Output);
                Assert.Contains("Setting the geometry bounds to " + View + "> dump-geo-bounds\n   " + View, run.Output);
            }
        }

        [Fact]
        public void ResetGeoBoundsGoesBackToTheView()
        {
            using (var run = new ConsoleRun().Script("move-pos x=15 y=46 zoom=12", "set-geo-bounds 15,46,15.5,46.5", "reset-geo-bounds", "dump-geo-bounds"))
            {
                // Resetting gives the same view string as a bare set-geo-bounds after the same
                // move-pos.
                Assert.Contains("> dump-geo-bounds\n   14.8283386230469,45.8806254831126,15.1716613769531,46.1191175203342\n", run.Output);
            }
        }

        [Fact]
        public void PlaceGeoBoundsTakesAScreenPosition()
        {
            using (var run = new ConsoleRun().Script("move-pos x=15 y=46 zoom=12", "place-geo-bounds pos=10,10", "dump-geo-bounds"))
            {
                // The west edge is the view's 14.8283386230469 plus 10 × 0.00034332275 degrees per
                // pixel, so pos=10,10 is measured in view pixels. The bounds are 0.0343 degrees
                // wide, which is 100 pixels.
                Assert.Contains("> dump-geo-bounds\n   14.8317718505859,46.0929337142199,14.8661041259766,46.1167376882452\n", run.Output);
            }
        }

        [Fact]
        public void GeoBoundsUseSourceLocksTheBoundsToTheSource()
        {
            using (var run = MapRun.New())
            {
                // empty.osm has no bounds. With no index, geo-bounds-use-source picked empty.osm,
                // the last source loaded, so locking to it fails.
                File.WriteAllText(run.PathOf("empty.osm"), "<osm version=\"0.6\"></osm>");
                run.Map("load-source sample.osm", "load-source walk.gpx", "geo-bounds-use-source index=1", "dump-geo-bounds", "load-source empty.osm", "geo-bounds-use-source");
                Assert.Contains("Bounds were locked to source OSM file 'sample.osm': 15.001,46.001,15.008,46.009\n> dump-geo-bounds\n   15.001,46.001,15.008,46.009\n", run.Output);
                Assert.Contains("Cannot lock bounds to map source OSM file 'empty.osm'. The map source does not have any bounds", run.Output);
            }
        }

        [Fact]
        public void SetPrintBoundsViewUsesTheView()
        {
            using (var run = new ConsoleRun().Script("move-pos x=0 y=0 zoom=2", "set-print-bounds-view"))
            {
                // At zoom 2 the 1000-pixel view spans 1000 × 360 / (256 × 4) = 351.5625 degrees,
                // so the bounds run from -175.78125 to 175.78125.
                Assert.Contains("Set the printing bounds to '-175.78125,-84.673513,175.78125,84.673513'", run.Output);
            }
        }

        [Fact]
        public void ClearPrintBoundsMakesExportsUseTheView()
        {
            using (var run = MapRun.New().Map("move-pos x=15 y=46 zoom=12", "set-print-bounds-geo bounds=15,46,15.01,46.01", "clear-print-bounds", "export-bitmap file=view.png"))
            {
                // Once the print bounds are cleared, the export takes the view's zoom 12 and its
                // 1000x1000 pixel size.
                Assert.Contains("Exporting map at zoom level 12.00 as bitmap (1000x1000)", run.Output);
            }
        }

        [Fact]
        public void SetPrintBoundsGeoUsesTheGivenOrTheGeometryBounds()
        {
            using (var run = new ConsoleRun().Script("set-print-bounds-geo bounds=15,46,15.01,46.01", "set-geo-bounds 1,2,3,4", "set-print-bounds-geo"))
            {
                Assert.Contains("Set the printing bounds to '15,46,15.01,46.01'", run.Output);
                // A bare set-print-bounds-geo takes the geometry bounds set just before it.
                Assert.Contains("Set the printing bounds to '1,2,3,4'", run.Output);
            }
        }

        [Fact]
        public void SetPrintBoundsPaperPlacesThePaperAtTheMapScale()
        {
            using (var run = new ConsoleRun().Script(
                "set-paper type=A4 orientation=portrait", "set-print-bounds-paper map-scale=10000 center=15,46",
                "set-paper", "move-pos x=15 y=46 zoom=12", "set-print-bounds-paper"))
            {
                // A4 portrait with 10 mm margins leaves 190x277 mm, which covers 1.9 by 2.77 km at
                // 1:10000. A bare set-paper goes back to A4 landscape, and a bare
                // set-print-bounds-paper takes its scale and centre from the view.
                Assert.Contains("'14.987715,45.987557,15.012285,46.01244 (paper A4 (210x297 mm), portrait, margins 10,10,10,10, map scale 1:10000)'", run.Output);
                Assert.Contains("'14.812794,45.910728,15.187206,46.089128 (paper A4 (210x297 mm), landscape, margins 10,10,10,10, map scale 1:104523)'", run.Output);
            }
        }

        [Fact]
        public void SetPaperSetsACustomPaper()
        {
            using (var run = new ConsoleRun().Script("set-paper width=100 height=200 margins=5,5,5,5", "set-print-bounds-paper map-scale=1000 center=0,0", "set-paper"))
            {
                Assert.Contains("The new paper format was set.", run.Output);
                // The printable area is 90x190 mm, which at 1:1000 covers about 190 m east-west
                // (0.001706 degrees at the equator) by 90 m, matching landscape.
                Assert.Contains("'-0.000853,-0.000404,0.000853,0.000404 (paper custom (100x200 mm), landscape, margins 5,5,5,5, map scale 1:1000)'", run.Output);
            }
        }

        [Theory]
        [InlineData("set-paper type=A4 width=100", "You cannot specify both the paper type and a custom paper size.")]
        [InlineData("set-paper type=B9", "Unknown paper type 'B9'.")]
        [InlineData("set-paper width=100", "When specifying a custom paper size, you must specify both the width and the height of the paper.")]
        [InlineData("set-paper width=0 height=100", "Paper width and height have to be larger than 0.")]
        [InlineData("set-paper margins=-1,0,0,0", "Paper margin values cannot be less than 0.")]
        [InlineData("set-paper width=20 height=100 orientation=portrait", "Paper printing width is invalid, please increase the paper width or decrease margins.")]
        [InlineData("set-paper width=20 height=100", "Paper printing height is invalid, please increase the paper height or decrease margins.")]
        public void SetPaperRefusesWrongPapers(string line, string error)
        {
            using (var run = new ConsoleRun().Script(line))
            {
                Assert.Contains("Script parsing error (line 1): " + error, run.Output);
            }
        }
    }
}
