/*
 * Drives the maperipy Python API through Maperitive.Console. The Py and Job helpers write the
 * given lines as job.py below a maperipy import and run it with run-python, mostly in a MapRun
 * whose folder holds sample.osm, image.png and roads.shp. Each test then checks what the script
 * printed to the console output and the files it made. SVG exports are read with LINQ to XML in
 * the Svg namespace, and PNGs with System.Drawing. Some tests add a console command after the
 * script, which then works on the map state the script left.
 */
using System.Drawing;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace Maperitive.Tests
{
    /// <summary>
    /// Python scripts (maperipy) run with run-python or given to Maperitive.Console, in a folder holding the sample map files.
    /// </summary>
    public class PythonTests
    {
        /// <summary>
        /// SVG elements live in this namespace, so every Descendants query prefixes it.
        /// </summary>
        private static readonly XNamespace Svg = "http://www.w3.org/2000/svg";

        [Fact]
        public void ConsoleRunsPyFileWithItsOutputInTheLog()
        {
            using (var run = new ConsoleRun())
            {
                File.WriteAllText(run.PathOf("mymod.py"), "X = 5\n");
                // hello.py imports mymod from its own folder. Both print and App.log end up in the
                // console output, after the running-script line.
                File.WriteAllText(run.PathOf("hello.py"), "from maperipy import *\nimport mymod\nprint('hello', mymod.X)\nApp.log('dir ' + App.script_dir)\n");
                // The script path is given as the console's command-line argument rather than
                // through a script.
                run.Args(run.PathOf("hello.py"));
                Assert.Contains("Running the script '" + run.PathOf("hello.py") + "'...\nhello 5\ndir " + run.Dir + "\n", run.Output);
                Assert.Equal(0, run.ExitCode);
            }
        }

        [Fact]
        public void RunPythonReportsSyntaxErrorWithLineAndColumn()
        {
            using (var run = Py("x = 1", "print 'x'"))
            {
                Assert.Contains("Python error: (16) invalid syntax (line 3, column 7) in file " + run.PathOf("job.py"), run.Output);
                // The 19 spaces are 13 for "Source code: " plus 6 for "print ". After the
                // three-space indent, that puts the caret under the quote when the source line is
                // indented the same way.
                Assert.Contains("Source code: print 'x'\n   " + new string(' ', 19) + "^", run.Output);
            }
        }

        [Fact]
        public void RunPythonReportsExceptionsAndDumpPythonLogListsThem()
        {
            using (var run = new ConsoleRun())
            {
                File.WriteAllText(run.PathOf("fail.py"), "def f():\n    raise ValueError('boom')\nf()\n");
                File.WriteAllText(run.PathOf("exit3.py"), "import sys\nsys.exit(3)\n");
                File.WriteAllText(run.PathOf("exit0.py"), "import sys\nsys.exit()\n");
                File.WriteAllText(run.PathOf("cmd.py"), "from maperipy import *\nApp.run_command('no-such-command')\n");
                // Each script fails a different way: a nested raise, sys.exit(3), a bare
                // sys.exit() and a failing App.run_command. The first dump-python-log runs before
                // any of them.
                run.Script("use-script-dir", "dump-python-log", "run-python fail.py", "run-python exit3.py", "run-python exit0.py", "run-python cmd.py", "dump-python-log");
                Assert.Contains("Python scripting error log is empty.", run.Output);
                Assert.Contains("Python error: Traceback (most recent call last):\n     File \"" + run.PathOf("fail.py") + "\", line 3, in <module>\n     File \""
                    + run.PathOf("fail.py") + "\", line 2, in f\n   ValueError: boom", run.Output);
                Assert.Contains("SystemExit: 3", run.Output);
                Assert.Contains("AssertionError: Command 'no-such-command' has failed.", run.Output);
                // Only the text from the last dump-python-log echo onward is checked, so
                // tracebacks printed while the scripts ran are not counted.
                string dump = run.Output.Substring(run.Output.LastIndexOf("> dump-python-log"));
                // Three tracebacks for four scripts: the bare sys.exit() records none.
                Assert.Equal(3, dump.Split('\n').Count(x => x.Contains("Traceback")));
                Assert.Contains("ValueError: boom", dump);
                Assert.Contains("SystemExit: 3", dump);
            }
        }

        [Fact]
        public void AppRunCommandLoadsDataThatOsmWrappersQueryAndChange()
        {
            // The script relies on sample.osm holding cafés 1 and 3; way 100 "Main Street" over
            // nodes 1, 2 and 3, which is not closed; a closed way 101; and a relation tagged
            // natural with member 102 as "outer".
            using (var run = Py(
                "from maperipy.osm import *",
                "App.run_command('load-source sample.osm')",
                "osm = [l for l in Map.layers if isinstance(l, OsmLayer)][0].osm",
                "print('cafes', [n.id for n in osm.find_nodes(lambda n: n.has_tag('amenity', 'cafe'))])",
                "w = osm.find_ways(lambda w: w.has_tag('highway'))[0]",
                "print('way', w.id, w.get_tag('name'), list(w.nodes), w.is_closed, osm.way(101).is_closed)",
                "print('members', [(m.ref_id, m.role) for r in osm.find_relations(lambda r: r.has_tag('natural')) for m in r.members])",
                "osm.node(3).set_tag('name', 'Bar')",
                "print('node', osm.node(3).tags['name'], osm.node(3).location)",
                "osm.save_xml_file(App.script_dir + '/changed.osm')"))
            {
                Assert.Contains("> load-source sample.osm", run.Output);
                // Node locations print as (x, y), longitude first.
                Assert.Contains("cafes [1, 3]\nway 100 Main Street [1, 2, 3] False True\nmembers [(102, 'outer')]\nnode Bar (15.003,46.003)", run.Output);
                // The tag set through the wrapper is in the saved XML, so set_tag changes the
                // loaded data and save_xml_file writes that change.
                XElement node = XDocument.Load(run.PathOf("changed.osm")).Root.Elements("node").Single(x => (string)x.Attribute("id") == "3");
                Assert.Contains(node.Elements("tag"), x => (string)x.Attribute("k") == "name" && (string)x.Attribute("v") == "Bar");
            }
        }

        [Fact]
        public void OsmDataIsLoadedBuiltSavedAndShownWithItsRules()
        {
            using (var run = MapRun.New())
            {
                // The tab-indented ruleset defines cafés as a point feature drawn as text with
                // font size 12.
                File.WriteAllText(run.PathOf("cafe.mrules"), "features\n\tpoints\n\t\tcafe : amenity=cafe\nrules\n\ttarget : cafe\n\t\tdefine\n\t\t\tfont-size : 12\n\t\tdraw : text\n");
                // Only nodes with an amenity tag are copied into the new OsmData, so has_node is
                // true for café 1 and false for node 2.
                Py(run,
                    "from maperipy.osm import *",
                    "from maperipy.rendering_rules import Rules",
                    "osm = OsmData.load_xml_file(App.script_dir + '/sample.osm')",
                    "cafes = OsmData()",
                    "for n in osm.find_nodes(lambda n: n.has_tag('amenity')): cafes.add_node(n)",
                    "print('has', cafes.has_node(1), cafes.has_node(2))",
                    "cafes.save_xml_file(App.script_dir + '/cafes.osm')",
                    "Map.add_osm_source(cafes, Rules.load_from_file(App.script_dir + '/cafe.mrules'))",
                    "Map.zoom_all()",
                    "Map.export_svg(App.script_dir + '/map.svg')");
                Assert.Contains("has True False", run.Output);
                XElement root = XDocument.Load(run.PathOf("cafes.osm")).Root;
                Assert.Equal(new[] { "1", "3" }, root.Elements("node").Select(x => (string)x.Attribute("id")));
                // add_node copies no ways, so the saved file has nodes 1 and 3 only.
                Assert.Empty(root.Elements("way"));
                Assert.Equal("Cafe", (string)XDocument.Load(run.PathOf("map.svg")).Root.Descendants(Svg + "text").Single());
            }
        }

        [Fact]
        public void AppRunProgramLogsItsOutputAndReturnsItsExitCode()
        {
            // The inner double quotes keep "echo hi; exit 4" as the single argument after -c in
            // the logged command line. The exit code 4 is both logged and returned to Python.
            using (var run = Py("print('code', App.run_program('/bin/sh', 10, ['-c', '\"echo hi; exit 4\"']))"))
            {
                Assert.Contains("Executing program: /bin/sh -c \"echo hi; exit 4\"\n", run.Output);
                Assert.Contains("\nhi\n", run.Output);
                Assert.Contains("Program finished with exit code 4\ncode 4", run.Output);
            }
        }

        [Fact]
        public void MapViewIsSetAndReadThroughMap()
        {
            // zoom_area on 15.0–15.01 by 46.0–46.01 gives geo_bounds from 46.0 to 46.01 in
            // latitude and a position centred at x = 15.005. Coordinates are in EPSG 4326 while
            // the map projects to 3857, and clear removes the single OSM layer.
            using (var run = Py(
                "Map.add_osm_source(App.script_dir + '/sample.osm')",
                "Map.zoom_area(Map.create_bbox(15.0, 46.0, 15.01, 46.01))",
                "b = Map.geo_bounds",
                "print('bounds %.4f %.4f %.4f' % (b.min_y, b.max_y, Map.position.x))",
                "Map.zoom(14)",
                "print('zoom', Map.position.zoom, Map.coord_srid, Map.proj_srid, len(Map.layers))",
                "Map.clear()",
                "print('cleared', len(Map.layers))"))
            {
                Assert.Contains("bounds 46.0000 46.0100 15.0050\nzoom 14.0 4326 3857 1\ncleared 0", run.Output);
            }
        }

        [Fact]
        public void CustomLayerSymbolsAndDecorationsArePaintedOnTheMapAfterTheScript()
        {
            using (var run = MapRun.New())
            {
                // Three symbols go on one custom layer in EPSG 4326, and a decoration is added.
                // export-svg runs as a console command after the script, so the checks show what
                // gets painted then.
                run.Map(Job(run,
                    "Map.zoom_area(Map.create_bbox(15.0, 46.0, 15.01, 46.01))",
                    "layer = Map.add_custom_layer()",
                    "style = PaintStyle()",
                    "style.pen_color = Color('red')",
                    "style.fill_color = Color('blue')",
                    "points = PointShapeSymbol('points', 4326, [Point(15.002, 46.002), Point(15.008, 46.008)])",
                    "points.style = style",
                    "points.paint_operation = PaintOperation.FILL",
                    "layer.add_symbol(points)",
                    "line = LineSymbol('line', 4326, [LineString.from_coords([(15.001, 46.001), (15.009, 46.009)])])",
                    "line.style = style",
                    "line.draw_center = True",
                    "line.center_style.pen_color = Color('#00ff00')",
                    "layer.add_symbol(line)",
                    "text = PointTextSymbol('text', 4326, [Point(15.005, 46.005)])",
                    "text.label_func = lambda p, ctx: 'at %.3f' % p.x",
                    "text.style = style",
                    "text.halign = Alignment.NEAR",
                    "layer.add_symbol(text)",
                    "from System import Single",
                    "from System.Collections.Generic import IEnumerable",
                    "def decorate(ctx):",
                    "    ctx.draw_rectangle(PaintOperation.FILL, 0, 0, 50, 50)",
                    "    draw_icons = ctx.draw_icons.Overloads[str, Single, Alignment, Alignment, IEnumerable[tuple]]",
                    "    draw_icons(App.script_dir + '/image.png', 10, Alignment.CENTER, Alignment.CENTER, [(100.0, 200.0), (300, 400)])",
                    "Map.add_decoration('box', decorate)"), "export-svg file=map.svg");
                XElement svg = XDocument.Load(run.PathOf("map.svg")).Root;
                // PaintOperation.FILL gives both point ellipses the blue fill and no stroke.
                Assert.Equal(2, svg.Descendants(Svg + "ellipse").Count(x => (string)x.Attribute("fill") == "#0000ff"));
                Assert.DoesNotContain(svg.Descendants(Svg + "ellipse"), x => x.Attribute("stroke") != null);
                // The line is stroked red, and draw_center adds a second path in the green center
                // style.
                Assert.Contains(svg.Descendants(Svg + "path"), x => (string)x.Attribute("stroke") == "#ff0000");
                Assert.Contains(svg.Descendants(Svg + "path"), x => (string)x.Attribute("stroke") == "#00ff00");
                // label_func gets each point and formats its x with three decimals, so 15.005
                // becomes "at 15.005". Alignment.NEAR comes out as text-anchor start.
                Assert.Equal("at 15.005", (string)svg.Descendants(Svg + "text").Single());
                Assert.Equal("start", (string)svg.Descendants(Svg + "text").Single().Attribute("text-anchor"));
                Assert.Contains(svg.Descendants(Svg + "rect"), x => (string)x.Attribute("width") == "50");
                // draw_icons centres each icon of size 10 on its point, so x = 100 − 5 = 95 and
                // 300 − 5 = 295. The Overloads lookup in the script picks the .NET overload taking
                // an IEnumerable of tuples, and the second tuple passes ints.
                Assert.Equal(new[] { "95", "295" }, svg.Descendants(Svg + "image").Select(x => (string)x.Attribute("x")));
            }
        }

        [Fact]
        public void WorkflowPaintsOnlyTheChosenCycles()
        {
            // The two lines differ only in colour and paint_cycle. The workflow is told to output
            // cycle 700 only before export, so just the blue line's path appears.
            using (var run = Py(
                "layer = Map.add_custom_layer()",
                "for color, cycle in [('red', 600), ('blue', 700)]:",
                "    line = LineSymbol(color, 4326, [LineString.from_coords([(15.001, 46.001), (15.009, 46.009)])])",
                "    line.style.pen_color = Color(color)",
                "    line.paint_cycle = cycle",
                "    layer.add_symbol(line)",
                "Map.zoom_all()",
                "with Map.init_workflow() as workflow:",
                "    workflow.cycles_to_output(700)",
                "Map.export_svg(App.script_dir + '/map.svg')"))
            {
                XElement svg = XDocument.Load(run.PathOf("map.svg")).Root;
                Assert.Equal("#0000ff", (string)svg.Descendants(Svg + "path").Single().Attribute("stroke"));
            }
        }

        [Fact]
        public void RastersAndBitmapsAreLoadedChangedSavedAndPainted()
        {
            using (var run = MapRun.New())
            {
                // A 2×2 grid with lower-left corner 15,46 and 0.005° cells covers 15–15.01 by
                // 46–46.01, the bounding box printed below. Its first data row is the top row.
                File.WriteAllText(run.PathOf("dem.asc"), "ncols 2\nnrows 2\nxllcorner 15\nyllcorner 46\ncellsize 0.005\nNODATA_value -9999\n1 2\n3 4\n");
                // get_cell_value(1, 0) reads column 1 of that top row, 2.0, and set_cell_value
                // writes 9 there, giving row "1 9" in the saved grid. The georef puts the top-left
                // corner at 15.0, 46.01 with 0.0025° pixels, the y size negative as rows go south.
                // So the 4-pixel-wide image.png spans 0.01°, and extract(0, 0, 2, 2) is 2 wide.
                Py(run,
                    "dem = Raster.load_esri_grid_ascii(App.script_dir + '/dem.asc')",
                    "print('dem', dem.raster_width, dem.get_cell_value(1, 0), dem.bounding_box)",
                    "dem.set_cell_value(1, 0, 9)",
                    "dem.save_ascii_grid(App.script_dir + '/dem2.asc')",
                    "bitmap = Bitmap.load(App.script_dir + '/image.png', BitmapGeoref(4326, Point(15.0, 46.01), 0.0025, -0.0025))",
                    "print('bitmap', bitmap.raster_width, bitmap.extract(0, 0, 2, 2).raster_width)",
                    "symbol = RasterSymbol('image', 4326)",
                    "symbol.add(bitmap)",
                    "Map.add_custom_layer().add_symbol(symbol)",
                    "Map.zoom_all()",
                    "Map.export_svg(App.script_dir + '/map.svg')",
                    "bitmap.save_with_worldfile(App.script_dir + '/copy.png')");
                Assert.Contains("dem 2 2.0 15,46,15.01,46.01", run.Output);
                Assert.Contains("bitmap 4 2", run.Output);
                Assert.EndsWith("1 9\n3 4\n", File.ReadAllText(run.PathOf("dem2.asc")).Replace("\r", string.Empty));
                // The world file lists the x pixel size, two zero rotation terms, the y pixel size
                // and the top-left x and y. It takes the .pgw extension next to copy.png.
                Assert.Equal(new[] { "0.0025", "0", "0", "-0.0025", "15", "46.01" }, File.ReadAllLines(run.PathOf("copy.pgw")));
                // The SVG refers to the bitmap's source file by name, and image.png itself is 4
                // pixels wide, matching raster_width.
                Assert.Equal("image.png", (string)XDocument.Load(run.PathOf("map.svg")).Root.Descendants(Svg + "image").Single().Attribute(XNamespace.Get("http://www.w3.org/1999/xlink") + "href"));
                using (var image = new System.Drawing.Bitmap(run.PathOf("image.png")))
                {
                    Assert.Equal(4, image.Width);
                }
            }
        }

        [Fact]
        public void EachRunReloadsEditedModulesWhileDataStoreKeepsItsData()
        {
            using (var run = MapRun.New())
            {
                File.WriteAllText(run.PathOf("mymod.py"), "X = 1\n");
                // mymod.py starts at X = 1, and each run of job.py writes X + 1 back into it; the
                // second run-python prints 2, so the edited module is loaded again. DataStore
                // keeps the value under "python-tests" across runs, so fetch is called, and prints
                // "fetching", only in the first run.
                run.Map(Job(run,
                    "from System.IO import File",
                    "import mymod",
                    "File.WriteAllText(App.script_dir + '/mymod.py', 'X = %d\\n' % (mymod.X + 1))",
                    "def fetch():",
                    "    print('fetching')",
                    "    return [1, 2]",
                    "print('data', mymod.X, DataStore.fetch_data('python-tests', fetch), DataStore.has_data('python-tests'))"), "run-python job.py");
                Assert.Contains("fetching\ndata 1 [1, 2] True", run.Output);
                // No "fetching" line appears between the second run-python and its data line.
                Assert.Contains("   DONE\n> run-python job.py\ndata 2 [1, 2] True", run.Output);
            }
        }

        [Fact]
        public void TileGenCommandWritesTilesThatWebMapCustomShows()
        {
            using (var run = Py(
                "from maperipy.tilegen import TileGenCommand",
                "App.run_command('load-source sample.osm')",
                "Map.set_map_background(Color('red'), 1.0)",
                "tiles = TileGenCommand(Map.create_bbox(15.0, 46.0, 15.01, 46.01), 12, 13)",
                "tiles.tiles_dir = App.script_dir + '/tiles'",
                "saved = []",
                "tiles.after_tile_save = lambda name: saved.append(name[len(App.script_dir):])",
                "tiles.execute()",
                "print('saved', saved)",
                "Map.clear()",
                "Map.set_map_background(Color('white'), 1.0)",
                "Map.add_web_map_custom('local', ['file://' + App.script_dir + '/tiles/'], '{z}/{x}/{y}.png')",
                "Map.zoom_area(Map.create_bbox(15.0, 46.0, 15.01, 46.01))",
                "Map.zoom(13)",
                "App.run_command('export-bitmap file=map.png width=100 height=100')"))
            {
                // There is one tile per zoom. With x = floor((lon + 180) / 360 × 2^z), 195/360 ×
                // 4096 ≈ 2218.7 and 195.01/360 × 4096 ≈ 2218.8 both give 2218 at zoom 12, and at
                // zoom 13 ≈ 4437.3 and 4437.6 give 4437. Latitudes 46 to 46.01 fall in row 1457,
                // then 2914.
                Assert.Contains("saved ['/tiles/12/2218/1457.png', '/tiles/13/4437/2914.png']", run.Output);
                using (var tile = new System.Drawing.Bitmap(run.PathOf("tiles/13/4437/2914.png")))
                using (var map = new System.Drawing.Bitmap(run.PathOf("map.png")))
                {
                    Assert.Equal(256, tile.Width);
                    Assert.Equal(Color.Red.ToArgb(), tile.GetPixel(128, 128).ToArgb());
                    // The red centre pixel of map.png comes from the generated tiles, since the
                    // background set for this view is white.
                    Assert.Equal(Color.Red.ToArgb(), map.GetPixel(50, 50).ToArgb());
                }
            }
        }

        [Fact]
        public void ReliefHelpersShadeAndColourALocalDem()
        {
            using (var run = MapRun.New())
            {
                // Elevation rises west to east (100, 200, 300 in every row) over 3×3 cells of
                // 0.005°, which fill the 15.0–15.015 area exactly, so the shaded bitmap is 3×3
                // too.
                File.WriteAllText(run.PathOf("dem.asc"), "ncols 3\nnrows 3\nxllcorner 15\nyllcorner 46\ncellsize 0.005\nNODATA_value -9999\n100 200 300\n100 200 300\n100 200 300\n");
                // The colour function returns ARGB integers: -16711936 is opaque green
                // (0xFF00FF00) above 150 and -65536 opaque red (0xFFFF0000) otherwise. So column 0
                // (100) is red and column 2 (300) is green.
                Py(run,
                    "from maperipy.relief import *",
                    "dem = Raster.load_esri_grid_ascii(App.script_dir + '/dem.asc')",
                    "area = Map.create_bbox(15.0, 46.0, 15.015, 46.015)",
                    "shaded = HillShadingProcessor.shade(dem, area, 4326, 1, StandardHillshader(), Color('black'), 1.0)",
                    "print('shaded', shaded.raster_width, shaded.raster_height)",
                    "relief = ReliefUtils.generate_relief_bitmap(dem, area, 4326, 1, lambda elevation, slope, aspect: -16711936 if elevation > 150 else -65536)",
                    "relief.save(App.script_dir + '/relief.png')");
                Assert.Contains("shaded 3 3", run.Output);
                using (var relief = new System.Drawing.Bitmap(run.PathOf("relief.png")))
                {
                    Assert.Equal(Color.FromArgb(255, 0, 0).ToArgb(), relief.GetPixel(0, 1).ToArgb());
                    Assert.Equal(Color.FromArgb(0, 255, 0).ToArgb(), relief.GetPixel(2, 1).ToArgb());
                }
            }
        }

        [Fact]
        public void GeometryHelpersAndShapefilesWork()
        {
            // Both diamonds trace the same square in the same turning direction from different
            // starts, so both are counter-clockwise. The 0..10 ring is counter-clockwise too,
            // contains 5,5 but not 15,5, and builds a Polygon with the hole inside it.
            using (var run = Py(
                "ring = LinearRing.from_coords([(0, 0), (10, 0), (10, 10), (0, 10), (0, 0)])",
                "hole = LinearRing.from_coords([(2, 2), (4, 2), (4, 4), (2, 4), (2, 2)])",
                "diamonds = [LinearRing.from_coords([(5, 0), (10, 5), (5, 10), (0, 5), (5, 0)]), LinearRing.from_coords([(5, 10), (0, 5), (5, 0), (10, 5), (5, 10)])]",
                "print('ccw', [d.is_ccw for d in diamonds])",
                "print('inside', ring.is_ccw, GeometryUtils.is_inside_linear_ring(Point(5, 5), ring, False), GeometryUtils.is_inside_linear_ring(Point(15, 5), ring, False))",
                "print('polygon', GeometryUtils.construct_polygon([ring, hole]).geom_type)",
                "roads = Shapefile.load(App.script_dir + '/roads.shp')",
                "print('roads', len(roads.line_strings), roads.bounding_box)",
                "print('mercator', SrsUtils.transform(Map.create_bbox(1, 1, 2, 2), 3857))"))
            {
                // roads.shp holds one line string. In Web Mercator, x for 1° of longitude is
                // 6378137 × π/180 ≈ 111319.49, and y for latitude 1° is ≈ 111325.14.
                Assert.Contains("ccw [True, True]\ninside True True False\npolygon Polygon\nroads 1 15.6,46.55,15.64,46.56\nmercator 111319.490793274,111325.142866385,", run.Output);
            }
        }

        [Fact]
        public void ExportBitmapCommandAndPrintPagesRunFromPython()
        {
            // ExportBitmapCommand is set up in Python and run with execute, writing a 100×80
            // map.png of the loaded data. break_into_pages calls its last callback with each
            // page's x and y; the expected pages (0, 0) and (0, 1) are one column of two, and the
            // call returns True.
            using (var run = Py(
                "from maperipy.commands import ExportBitmapCommand",
                "App.run_command('load-source sample.osm')",
                "export = ExportBitmapCommand()",
                "export.bitmap_file = App.script_dir + '/map.png'",
                "export.bitmap_width = 100",
                "export.bitmap_height = 80",
                "export.execute()",
                "pages = []",
                "bounds = Map.create_print_bounds(Map.create_bbox(15.0, 46.0, 15.01, 46.01))",
                "print('paged', bounds.break_into_pages(Paper('A4'), 5000, 0.1, lambda x, y: True, lambda x, y, b: pages.append((x, y))), pages)"))
            {
                using (var map = new System.Drawing.Bitmap(run.PathOf("map.png")))
                {
                    Assert.Equal(new Size(100, 80), map.Size);
                }

                Assert.Contains("paged True [(0, 0), (0, 1)]", run.Output);
            }
        }

        [Fact]
        public void NetworkIsBuiltFromOsmWays()
        {
            // Each highway way becomes a network path, and a path over nodes 3 and 5 on layer 1 is
            // appended; the node factory looks up each id's location in the same data. Edges run
            // between path ends, so way 100 over 1, 2, 3 gives edge (1, 3), and the layers come
            // out as 0 and 1.
            using (var run = Py(
                "from maperipy.osm import *",
                "from maperipy.networks import *",
                "osm = OsmData.load_xml_file(App.script_dir + '/sample.osm')",
                "paths = [OsmNetworksHelper.way_to_network_path(w) for w in osm.find_ways(lambda w: w.has_tag('highway'))]",
                "network = Network(4326)",
                "paths.append(SimpleNetworkPath([3, 5], 1, AttributesDictionary()))",
                "network.construct(paths, lambda id: NetworkNode(id, osm.node(id).location.x, osm.node(id).location.y))",
                "print('edges', [(e.Source, e.Target) for e in network.edges], list(network.layers))"))
            {
                Assert.Contains("edges [(1, 3), (3, 5)] [0, 1]", run.Output);
            }
        }

        [Fact]
        public void NetworkTakesPythonIntListsOfNodes()
        {
            // Python int lists pass as the node lists of SimpleNetworkPath, get_nodes_bbox and
            // NetworkEdge. The factory places node id at (id, 2 × id), so nodes 11 and 15 give a
            // bbox from 11, 22 to 15, 30.
            using (var run = Py(
                "from maperipy.networks import *",
                "network = Network(4326)",
                "network.construct([SimpleNetworkPath([11, 15], 0, AttributesDictionary())], lambda id: NetworkNode(id, id, 2 * id))",
                "bbox = network.get_nodes_bbox([11, 15])",
                "print('bbox', bbox.min_x, bbox.min_y, bbox.max_x, bbox.max_y, list(NetworkEdge([11, 15], 0, AttributesDictionary()).nodes))"))
            {
                Assert.Contains("bbox 11.0 22.0 15.0 30.0 [11, 15]", run.Output);
            }
        }

        /// <summary>
        /// Starts a fresh MapRun for the lines; the caller disposes the returned run.
        /// </summary>
        private static ConsoleRun Py(params string[] lines)
        {
            return Py(MapRun.New(), lines);
        }

        /// <summary>Runs the lines as job.py (after a maperipy import) with run-python in the run's folder, the default ruleset active.</summary>
        private static ConsoleRun Py(ConsoleRun run, params string[] lines)
        {
            return run.Map(Job(run, lines));
        }

        private static string Job(ConsoleRun run, params string[] lines)
        {
            File.WriteAllText(run.PathOf("job.py"), "from maperipy import *\n" + string.Join("\n", lines) + "\n");
            return "run-python job.py";
        }
    }
}
