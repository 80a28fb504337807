using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Xml.Linq;
using ICSharpCode.SharpZipLib.Zip;
using Xunit;
using ZipFile = ICSharpCode.SharpZipLib.Zip.ZipFile;

namespace Maperitive.Tests
{
    /// <summary>
    /// A small map (a forest, a primary road, a village) shown at zoom 15 around 14.015, 46.005 in the console's 1000x1000 view:
    /// the forest covers x 150..383, y 332..668, the road runs along y 500 from x 500 to 850.
    /// </summary>
    internal static class MapScript
    {
        private const string Osm = "<osm version='0.6'>"
            + "<node id='1' lat='46.000' lon='14.000'/><node id='2' lat='46.000' lon='14.010'/><node id='3' lat='46.010' lon='14.010'/>"
            + "<node id='4' lat='46.010' lon='14.000'/><node id='5' lat='46.005' lon='14.015'/><node id='6' lat='46.005' lon='14.030'/>"
            + "<node id='7' lat='46.012' lon='14.025'><tag k='place' v='village'/><tag k='name' v='Vas'/></node>"
            + "<way id='10'><nd ref='1'/><nd ref='2'/><nd ref='3'/><nd ref='4'/><nd ref='1'/><tag k='landuse' v='forest'/></way>"
            + "<way id='11'><nd ref='5'/><nd ref='6'/><tag k='highway' v='primary'/><tag k='name' v='Cesta'/></way></osm>";

        public static ConsoleRun Run(string ruleset, params string[] lines)
        {
            return WithData(new ConsoleRun()).Script(Lines(ruleset, lines));
        }

        public static ConsoleRun WithData(ConsoleRun run)
        {
            File.WriteAllText(run.PathOf("small.osm"), Osm);
            return run;
        }

        public static string[] Lines(string ruleset, params string[] lines)
        {
            string use = ruleset.EndsWith(".mrules", StringComparison.Ordinal) ? "use-ruleset location=" + ruleset : "use-ruleset alias=" + ruleset;
            return new[] { "use-script-dir", use, "load-source small.osm", "move-pos x=14.015 y=46.005 zoom=15" }.Concat(lines).ToArray();
        }

        public static void AssertColor(string expected, string bitmapFile, int x, int y)
        {
            using (var bitmap = new Bitmap(bitmapFile))
            {
                AssertColor(expected, bitmap, x, y);
            }
        }

        public static void AssertColor(string expected, Bitmap bitmap, int x, int y)
        {
            Assert.Equal(expected, "#" + (bitmap.GetPixel(x, y).ToArgb() & 0xFFFFFF).ToString("X6", CultureInfo.InvariantCulture));
        }
    }

    /// <summary>
    /// export-bitmap, export-svg, zip, set-gfx-engine and clear-cache run from a script by Maperitive.Console.
    /// </summary>
    public class ExportTests
    {
        private const string Forest = "#8DC56C", Road = "#FCD6A4", Background = "#F1EEE8";

        [Fact]
        public void ExportBitmapPaintsTheRulesColoursWhereTheDataLies()
        {
            using (var run = MapScript.Run("default", "export-bitmap file=map.png"))
            using (var bitmap = new Bitmap(run.PathOf("map.png")))
            {
                Assert.Contains("Exporting map at zoom level 15.00 as bitmap (1000x1000)", run.Output);
                MapScript.AssertColor(Forest, bitmap, 260, 500);
                MapScript.AssertColor(Road, bitmap, 540, 500);
                MapScript.AssertColor(Background, bitmap, 450, 800);
                MapScript.AssertColor("#000000", bitmap, 733, 265);
            }

            using (var run = MapScript.Run("wireframe", "export-bitmap file=map.png"))
            using (var bitmap = new Bitmap(run.PathOf("map.png")))
            {
                MapScript.AssertColor("#FFFFFF", bitmap, 260, 500);
                Assert.True(Enumerable.Range(499, 3).Min(y => bitmap.GetPixel(540, y).R) < 128);
            }
        }

        [Fact]
        public void ExportBitmapWithWidthAndHeightCropsTheViewAndWithWidthFitsIt()
        {
            using (var run = MapScript.Run("default", "export-bitmap file=map.png width=400 height=300", "export-bitmap file=fit.png width=250"))
            using (var bitmap = new Bitmap(run.PathOf("map.png")))
            using (var fit = new Bitmap(run.PathOf("fit.png")))
            {
                Assert.Equal(new Size(400, 300), bitmap.Size);
                MapScript.AssertColor(Forest, bitmap, 40, 150);
                MapScript.AssertColor(Road, bitmap, 240, 150);
                Assert.Equal(new Size(250, 250), fit.Size);
                MapScript.AssertColor(Forest, fit, 66, 125);
                MapScript.AssertColor(Road, fit, 135, 125);
            }
        }

        [Fact]
        public void ExportBitmapScaleAndSubpixelEnlargeTheDrawing()
        {
            using (var run = MapScript.Run("default", "export-bitmap file=map.png zoom=14 scale=2 subpixel=2"))
            using (var bitmap = new Bitmap(run.PathOf("map.png")))
            {
                Assert.Contains("Exporting map at zoom level 14.00 as bitmap (1000x1000)", run.Output);
                MapScript.AssertColor(Forest, bitmap, 260, 500);
                Color road = bitmap.GetPixel(540, 504);
                Assert.True(Math.Abs(road.R - 0xFC) + Math.Abs(road.G - 0xD6) + Math.Abs(road.B - 0xA4) < 12, road.ToString());
            }
        }

        [Fact]
        public void ExportBitmapWritesWorldFileKmlAndOziMap()
        {
            using (var run = MapScript.Run("default", "export-bitmap file=out/map.png world-file=true kml=true ozi=true"))
            {
                double[] world = File.ReadAllLines(run.PathOf("out/map.pgw")).Select(l => double.Parse(l, CultureInfo.InvariantCulture)).ToArray();
                Assert.Equal(4.7773, world[0], 4);
                Assert.Equal(-4.7773, world[3], 4);
                Assert.Equal(1557756.4, world[4], 0);
                XNamespace kml = "http://www.opengis.net/kml/2.2";
                XElement box = XDocument.Load(run.PathOf("out/map.kml")).Descendants(kml + "LatLonBox").Single();
                Assert.Equal(13.99354, (double)box.Element(kml + "west"), 4);
                Assert.Equal(14.03646, (double)box.Element(kml + "east"), 4);
                Assert.Equal("map.png", XDocument.Load(run.PathOf("out/map.kml")).Descendants(kml + "href").Single().Value);
                string ozi = File.ReadAllText(run.PathOf("out/map.map"));
                Assert.Contains("IWH,Map Image Width/Height,1000,1000", ozi);
                Assert.Contains("MMPLL,1,13.993", ozi);
            }
        }

        [Theory]
        [InlineData("zoom=14 map-scale=5000", "You cannot specify both the zoom and the map-scale parameters.")]
        [InlineData("scale=2 dpi=300", "You cannot specify both the scale and the dpi parameters.")]
        [InlineData("subpixel=0", "subpixel precision has to be a value greater than or equal to 1.")]
        [InlineData("color-depth=16", "Color depth can be 8 or 32.")]
        [InlineData("file=map.jpg color-depth=8", "Only 32-bit color depth is supported when running Maperitive on Mono. Sorry.")]
        public void ExportBitmapRefusesConflictingArguments(string arguments, string message)
        {
            using (var run = new ConsoleRun().Script("export-bitmap " + arguments))
            {
                Assert.Contains(message, run.Output);
                Assert.Equal(1, run.ExitCode);
            }
        }

        [Fact]
        public void ExportSvgWritesElementsThatFollowTheData()
        {
            using (var run = MapScript.Run("default", "export-svg file=map.svg", "export-svg file=ink.svg compatibility=inkscape compress=true", "zip zip-file=svg.zip"))
            {
                XNamespace svg = "http://www.w3.org/2000/svg";
                XDocument doc = XDocument.Load(run.PathOf("map.svg"));
                double[] forestXs = doc.Descendants(svg + "path").Single(p => (string)p.Attribute("fill") == "#8dc56c").Attribute("d").Value
                    .Split(' ').Where(c => c.Contains(",")).Select(c => double.Parse(c.TrimStart('M', 'L').Split(',')[0], CultureInfo.InvariantCulture)).Distinct().ToArray();
                Assert.Equal(new[] { 150.475, 383.492 }, forestXs.OrderBy(x => x).Select(x => Math.Round(x, 3)));
                Assert.Equal("M500,500 L849.525,500", doc.Descendants(svg + "path").Single(p => (string)p.Attribute("stroke") == "#fcd6a4").Attribute("d").Value);
                Assert.Contains(doc.Descendants(svg + "text"), t => t.Value == "Vas");
                Assert.Null(doc.Root.Attribute(XNamespace.Xmlns + "inkscape"));

                Assert.False(File.Exists(run.PathOf("ink.svg")));
                using (var gzip = new GZipStream(File.OpenRead(run.PathOf("ink.svgz")), CompressionMode.Decompress))
                {
                    XDocument ink = XDocument.Load(gzip);
                    Assert.NotNull(ink.Root.Attribute(XNamespace.Xmlns + "inkscape"));
                    Assert.Equal(doc.Descendants(svg + "path").Count(), ink.Descendants(svg + "path").Count());
                }

                using (var zip = new ZipFile(run.PathOf("svg.zip")))
                {
                    Assert.Equal(new[] { "ink.svgz" }, zip.Cast<ZipEntry>().Select(e => e.Name));
                }
            }
        }

        [Fact]
        public void ExportSvgCopiesTheIconsItUsesUnlessToldNot()
        {
            using (var run = MapScript.WithData(new ConsoleRun()))
            {
                using (var dot = new Bitmap(4, 4))
                {
                    dot.Save(run.PathOf("dot.png"), ImageFormat.Png);
                }

                File.WriteAllText(run.PathOf("icons.mrules"), "features\n\tpoints\n\t\tplace : place=village\nrules\n\ttarget : place\n\t\tdefine\n\t\t\ticon-image : "
                    + run.PathOf("dot.png") + "\n\t\tdraw : icon\n");
                run.Script(MapScript.Lines("icons.mrules", "export-svg file=a/map.svg", "export-svg file=b/map.svg copy-images=false", "remove-ruleset location=" + run.PathOf("icons.mrules")));
                XNamespace svg = "http://www.w3.org/2000/svg", xlink = "http://www.w3.org/1999/xlink";
                Assert.Equal("dot.png", XDocument.Load(run.PathOf("a/map.svg")).Descendants(svg + "image").Single().Attribute(xlink + "href").Value);
                Assert.True(File.Exists(run.PathOf("a/dot.png")));
                Assert.Equal(new Uri(run.PathOf("dot.png")).AbsoluteUri, XDocument.Load(run.PathOf("b/map.svg")).Descendants(svg + "image").Single().Attribute(xlink + "href").Value);
                Assert.False(File.Exists(run.PathOf("b/dot.png")));
            }
        }

        [Fact]
        public void ZipHoldsTheFilesOfTheSet()
        {
            using (var run = MapScript.Run("default", "export-bitmap file=out/map.png world-file=true", "zip zip-file=map.zip compression=9"))
            using (var zip = new ZipFile(run.PathOf("map.zip")))
            {
                Assert.Contains("Zipped files to '" + run.PathOf("map.zip") + "'", run.Output);
                Assert.Equal(new[] { "map.pgw", "map.png" }, zip.Cast<ZipEntry>().Select(e => e.Name).OrderBy(n => n));
                using (var bitmap = new Bitmap(zip.GetInputStream(zip.GetEntry("map.png"))))
                {
                    MapScript.AssertColor(Forest, bitmap, 260, 500);
                }
            }
        }

        [Fact]
        public void ZipRefusesAnUnknownCompressionLevelAndSaysWhenThereIsNothingToZip()
        {
            using (var run = new ConsoleRun().Script("zip zip-file=a.zip", "zip zip-file=a.zip compression=10"))
            {
                Assert.Contains("Nothing to zip", run.Output);
                Assert.Contains("Zip compression level 10 is out of range. It should be a value from 0 to 9", run.Output);
                Assert.False(File.Exists(run.PathOf("a.zip")));
            }
        }

        [Fact]
        public void SetGfxEngineKnowsOnlyItsEngines()
        {
            using (var run = new ConsoleRun().Script("set-gfx-engine engine=gdi", "set-gfx-engine engine=nosuch"))
            {
                Assert.Contains("Script execution error (line 2): Unsupported graphics engine", run.Output);
            }
        }

        [Fact]
        public void ClearCacheEmptiesTheWebMapCacheWhenAsked()
        {
            string cachedTile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Cache", "Tiles", "test", "1", "0", "0.tile");
            Directory.CreateDirectory(Path.GetDirectoryName(cachedTile));
            File.WriteAllText(cachedTile, "tile");
            using (var run = new ConsoleRun().Script("clear-cache webmap=true", "clear-cache"))
            {
                Assert.Contains("Clearing web map disk cache...", run.Output);
                Assert.False(File.Exists(cachedTile));
                Assert.Contains("Please specify what parts of the application cache you want to clear", run.Output);
            }
        }
    }
}
