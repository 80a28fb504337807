using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using ICSharpCode.SharpZipLib.BZip2;
using Xunit;

namespace Maperitive.Tests
{
    /// <summary>
    /// A console run in a folder holding the sample map files (Data/ plus a GPX, a bzipped OSM and a PNG with its world file).
    /// </summary>
    internal static class MapRun
    {
        public static ConsoleRun New()
        {
            var run = new ConsoleRun();
            foreach (string file in Directory.GetFiles(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data")))
            {
                File.Copy(file, run.PathOf(Path.GetFileName(file)));
            }

            // The expected GPX bounds are 15.6,46.5 to 15.62,46.51, and the centre is their
            // midpoint, lon 15.61 and lat 46.505.
            File.WriteAllText(run.PathOf("walk.gpx"), "<gpx version=\"1.1\" xmlns=\"http://www.topografix.com/GPX/1/1\"><wpt lat=\"46.5\" lon=\"15.6\"><name>Start</name></wpt>"
                + "<trk><trkseg><trkpt lat=\"46.5\" lon=\"15.6\"/><trkpt lat=\"46.51\" lon=\"15.62\"/></trkseg></trk></gpx>");
            using (Stream input = File.OpenRead(run.PathOf("sample.osm")), output = File.Create(run.PathOf("sample.osm.bz2")))
            {
                BZip2.Compress(input, output, true, 9);
            }

            using (var bitmap = new Bitmap(4, 4))
            {
                bitmap.Save(run.PathOf("image.png"), ImageFormat.Png);
            }

            // As a world file, this gives 0.01-degree pixels with the top-left pixel centred at
            // 15,46. The four pixels therefore span 14.995 to 15.035 in longitude and 45.965 to
            // 46.005 in latitude, centred at 15.015,45.985.
            File.WriteAllText(run.PathOf("image.pgw"), "0.01\n0\n0\n-0.01\n15\n46\n");
            // LoadSourceAddsASourceOfEachFileTypeAndShowsIt and SaveSourceWritesTheSourceFiles
            // expect this srid line to be copied to the saved image's .georef.
            File.WriteAllText(run.PathOf("image.png.georef"), "srid=4326\n");
            return run;
        }

        /// <summary>Runs the lines in the run's folder with the default ruleset active.</summary>
        public static ConsoleRun Map(this ConsoleRun run, params string[] lines)
        {
            // use-script-dir comes first so that relative file names in the later lines resolve
            // inside the run folder.
            return run.Script(new[] { "use-script-dir", "use-ruleset alias=default" }.Concat(lines).ToArray());
        }

        /// <summary>Runs a Python script that replaces text in a file by moving a new file over it (the file watchers see no change).</summary>
        public static string SwapScript(ConsoleRun run, string file, string oldText, string newText)
        {
            // The old and new text go into single-quoted Python literals as given, so they must
            // not contain a quote. The command string is returned so that it can sit between other
            // lines of the same script.
            File.WriteAllText(run.PathOf("swap.py"), string.Format(
                "from System.IO import File\np = r'{0}'\nFile.WriteAllText(p + '.new', File.ReadAllText(p).replace('{1}', '{2}'))\nFile.Delete(p)\nFile.Move(p + '.new', p)\n",
                run.PathOf(file), oldText, newText));
            return "run-python swap.py";
        }
    }

    /// <summary>
    /// Map sources run from a script by Maperitive.Console.
    /// </summary>
    public class SourcesTests
    {
        [Theory]
        [InlineData("sample.osm", "OSM file 'sample.osm': 15.001,46.001,15.008,46.009", "lon=15.0045, lat=46.005")]
        [InlineData("sample.osm.bz2", "OSM file 'sample.osm.bz2': 15.001,46.001,15.008,46.009", "lon=15.0045, lat=46.005")]
        [InlineData("sample.osm.pbf", "OSM file 'sample.osm.pbf': 15.001,46.001,15.008,46.009", "lon=15.0045, lat=46.005")]
        [InlineData("walk.gpx", "GPX file 'walk.gpx': 15.6,46.5,15.62,46.51", "lon=15.61, lat=46.505")]
        [InlineData("image.png", "image 'image.png': 14.995,45.965,15.035,46.005", "lon=15.015, lat=45.985")]
        [InlineData("roads.shp", "OSM file 'roads.shp': 15.6,46.55,15.64,46.56", "lon=15.62, lat=46.555")]
        [InlineData("relief.contours", "contours 'relief.contours': 15,46,15.1,46.15", "lon=15.05, lat=46.075")]
        public void LoadSourceAddsASourceOfEachFileTypeAndShowsIt(string file, string source, string center)
        {
            // dump-pos reports the view centre after loading, and geo-bounds-use-source echoes the
            // source description with its bounds.
            using (var run = MapRun.New().Map("load-source " + file, "list-sources", "dump-pos", "geo-bounds-use-source"))
            {
                // The list line shows only the part before the colon, so "OSM file 'sample.osm':
                // 15.001,..." becomes "   1: OSM file 'sample.osm'".
                Assert.Contains("   1: " + source.Substring(0, source.IndexOf(':')) + "\n", run.Output);
                Assert.Contains(center, run.Output);
                Assert.Contains("Bounds were locked to source " + source, run.Output);
            }
        }

        [Theory]
        [InlineData("load-source missing.osm", "The file does not exist")]
        [InlineData("load-source roads.dbf", "The file type could not be recognized")]
        [InlineData("load-image sample.osm", "The file is not recognized as an image type")]
        public void LoadingRefusesMissingAndUnknownFiles(string line, string error)
        {
            using (var run = MapRun.New().Map(line))
            {
                Assert.Contains("Script execution error (line 3): " + error, run.Output);
            }
        }

        [Fact]
        public void OsmFilesLoadThroughTheRegisteredLoaderAndRecognizer()
        {
            using (var run = MapRun.New().Map("load-source sample.osm", "dump-entrails"))
            {
                // Each of the two loading-service types is expected to be listed with a count of 1
                // after one load. No type named Maperitive.Services.OsmFileLoader may appear.
                Assert.Contains("Maperitive.Services.MapDataSourceLoading.MapDataSourceFileRecognizer : 1", run.Output);
                Assert.Contains("Maperitive.Services.MapDataSourceLoading.OsmXmlFileLoader : 1", run.Output);
                Assert.DoesNotContain("Maperitive.Services.OsmFileLoader", run.Output);
            }
        }

        [Fact]
        public void ShapefilePolygonsLoadAsClosedWays()
        {
            using (var run = MapRun.New())
            {
                // A four-point ring whose last point repeats the first is written as a single
                // polygon part starting at point 0.
                var points = new Brejc.Geometry.PointD2List(5);
                foreach (var point in new[] { new Brejc.Geometry.PointD2(15, 46), new Brejc.Geometry.PointD2(15.01, 46), new Brejc.Geometry.PointD2(15.01, 46.01), new Brejc.Geometry.PointD2(15, 46) })
                {
                    points.AddPoint(point);
                }

                var shapefile = new Brejc.Geometry.ExternalFormats.Shapefiles.ShapefileFile { Shapes = { new Brejc.Geometry.ExternalFormats.Shapefiles.Polygon { Parts = new[] { 0 }, Points = points } } };
                new Brejc.Geometry.ExternalFormats.Shapefiles.ShapefileWriter(new Brejc.Common.FileSystem.DiskFileSystem(), null).Write(shapefile, run.PathOf("area.shp"));
                run.Map("load-source area.shp", "export-osm area.osm");
                // The exported way must have 4 node references with the first equal to the last.
                // The repeated point becomes a reference back to the first node rather than a
                // fourth distinct node.
                var refs = System.Xml.Linq.XDocument.Load(run.PathOf("area.osm")).Root.Element("way").Elements("nd").Select(x => (string)x.Attribute("ref")).ToList();
                Assert.Equal(4, refs.Count);
                Assert.Equal(refs[0], refs[3]);
            }
        }

        [Fact]
        public void LoadingNeedsAnActiveRuleset()
        {
            using (var run = MapRun.New())
            {
                run.Script("use-script-dir", "load-source sample.osm");
                Assert.Contains("Script execution error (line 2): You have not loaded any rulesets.", run.Output);
                run.Script("use-script-dir", "load-image image.png");
                Assert.Contains("Script execution error (line 2): You have not loaded any rulesets.", run.Output);
            }
        }

        [Fact]
        public void LoadImageAddsABackgroundImage()
        {
            using (var run = MapRun.New().Map("load-image image.png", "list-sources", "save-map-script file=map.mscript"))
            {
                Assert.Contains("   1: image 'image.png'\n", run.Output);
                // load-image is saved with background=true. A PNG added through load-source is
                // saved with background=false, as SaveMapScriptWritesTheRulesetAndSources shows.
                Assert.Contains("load-image file=\"image.png\" background=true", File.ReadAllText(run.PathOf("map.mscript")));
            }
        }

        [Fact]
        public void OsmLoadReadsTheFileWithoutChangingTheMap()
        {
            using (var run = MapRun.New().Map("osm-load sample.osm", "list-sources", "osm-load missing.osm"))
            {
                // osm-load reports the full path it reads. list-sources then shows that no source
                // was added, and a missing file yields a message rather than a line-numbered
                // script error.
                Assert.Contains("Loading OSM file '" + run.PathOf("sample.osm") + "'", run.Output);
                Assert.Contains("The map is empty", run.Output);
                Assert.Contains("File '" + run.PathOf("missing.osm") + "' does not exist", run.Output);
            }
        }

        [Fact]
        public void RemoveSourceDropsTheSource()
        {
            using (var run = MapRun.New().Map("load-source sample.osm", "load-source walk.gpx", "remove-source index=1", "list-sources", "remove-source index=5"))
            {
                // After removing index 1, the GPX source renumbers to 1 and is the only entry
                // between the two prompts.
                Assert.Contains("> list-sources\n   1: GPX file 'walk.gpx'\n>", run.Output);
                Assert.Contains("There is no map source with an index 5", run.Output);
            }
        }

        [Fact]
        public void ClearMapRemovesEverySource()
        {
            using (var run = MapRun.New().Map("load-source sample.osm", "load-source walk.gpx", "clear-map", "list-sources", "remove-source"))
            {
                Assert.Contains("The map is empty", run.Output);
                // clear-map empties the list, and remove-source without arguments is refused for
                // lacking index.
                Assert.Contains("Argument 'index' is missing", run.Output);
            }
        }

        [Fact]
        public void ReloadSourceReadsTheFileAgain()
        {
            using (var run = MapRun.New())
            {
                // The swap runs after loading, so before.csv still counts the loaded "Cafe". Only
                // reload-source brings in the "Pub" written to disk.
                run.Map("load-source sample.osm", MapRun.SwapScript(run, "sample.osm", "Cafe", "Pub"), "export-tags file=before.csv", "reload-source", "export-tags file=after.csv");
                Assert.Contains("Reloading OSM file source (index=1)", run.Output);
                Assert.Contains("\"name\", \"Cafe\", 1", File.ReadAllText(run.PathOf("before.csv")));
                Assert.Contains("\"name\", \"Pub\", 1", File.ReadAllText(run.PathOf("after.csv")));
                // This second script starts with an empty map, so walk.gpx is index 1, and
                // reload-source without an index targets it.
                run.Map("load-source walk.gpx", "reload-source");
                Assert.Contains("GPX file 'walk.gpx' source type (index=1) cannot be reloaded.", run.Output);
            }
        }

        [Fact]
        public void SetSourceHidesTheSourceFromZoomAll()
        {
            using (var run = MapRun.New().Map("load-source sample.osm", "load-source walk.gpx", "set-source index=2 visible=false", "zoom-all", "dump-pos"))
            {
                Assert.Contains("Setting map source 'GPX file 'walk.gpx'' visibility to False", run.Output);
                // With the GPX hidden, zoom-all centres on the OSM bounds alone: (15.001+15.008)/2
                // = 15.0045 and (46.001+46.009)/2 = 46.005.
                Assert.Contains("lon=15.0045, lat=46.005", run.Output);
            }
        }

        [Fact]
        public void SaveSourceWritesTheSourceFiles()
        {
            // The out folder does not exist beforehand, so saving is expected to create it.
            using (var run = MapRun.New().Map("load-source sample.osm", "load-source image.png", "save-source index=1 file=out/copy.osm", "save-source index=2 file=out/copy.png"))
            {
                Assert.Contains("Saving map source with index 1 to the file '" + run.PathOf("out/copy.osm") + "'...\n   Map source saved.", run.Output);
                string saved = File.ReadAllText(run.PathOf("out/copy.osm"));
                Assert.Contains("<tag k=\"landuse\" v=\"forest\" />", saved);
                Assert.Contains("<member type=\"way\" ref=\"102\" role=\"outer\" />", saved);
                using (Image image = Image.FromFile(run.PathOf("out/copy.png")))
                {
                    Assert.Equal(4, image.Width);
                }

                Assert.Contains("srid=4326", File.ReadAllText(run.PathOf("out/copy.png.georef")));
                // save-source without an index on a lone GPX source is expected to fail because
                // GPX is not saveable.
                run.Map("load-source walk.gpx", "save-source file=walk2.gpx");
                Assert.Contains("The map source is not saveable to file", run.Output);
            }
        }

        [Fact]
        public void SaveMapScriptWritesTheRulesetAndSources()
        {
            using (var run = MapRun.New().Map("load-source sample.osm", "load-source image.png", "load-source walk.gpx", "save-map-script file=map.mscript", "clear-map", "save-map-script file=empty.mscript"))
            {
                Assert.Contains("Saved map script file " + run.PathOf("map.mscript"), run.Output);
                // The GPX source is absent from the saved script, and only the OSM and image
                // sources are written after the ruleset line. The second save after clear-map must
                // write no file at all.
                Assert.Equal(
                    new[] { "use-ruleset alias=\"default\"", "load-source \"sample.osm\"", "load-image file=\"image.png\" background=false" },
                    File.ReadAllLines(run.PathOf("map.mscript")));
                Assert.Contains("Nothing to save", run.Output);
                Assert.False(File.Exists(run.PathOf("empty.mscript")));
                Directory.CreateDirectory(run.PathOf("maps"));
                Directory.CreateDirectory(run.PathOf("maps2"));
                File.Copy(run.PathOf("sample.osm"), run.PathOf("maps2/sample.osm"));
                run.Map("load-source maps2/sample.osm", "save-map-script file=maps/map.mscript");
                // A source outside the script's folder is saved with its full path instead of a
                // path relative to the script.
                Assert.Contains("load-source \"" + run.PathOf("maps2/sample.osm") + "\"", File.ReadAllLines(run.PathOf("maps/map.mscript")));
            }
        }

        [Fact]
        public void ExportOsmWritesTheDataInTheBounds()
        {
            // The first export-osm passes the file name positionally. The second limits output to
            // a box around the south-west corner of the sample data.
            using (var run = MapRun.New().Map("load-source sample.osm", "export-osm all.osm", "export-osm file=cut.osm bounds=15.0015,46.0015,15.0045,46.0045"))
            {
                Assert.Contains("Exported OSM data to " + run.PathOf("all.osm"), run.Output);
                Assert.Contains("<relation id=\"200\">", File.ReadAllText(run.PathOf("all.osm")));
                string cut = File.ReadAllText(run.PathOf("cut.osm"));
                // Ways 100 and 101 fall inside the box, while way 102 lies outside it. No relation
                // is expected in the cut file at all.
                Assert.Contains("<way id=\"100\">", cut);
                Assert.Contains("<way id=\"101\">", cut);
                Assert.DoesNotContain("<way id=\"102\">", cut);
                Assert.DoesNotContain("<relation", cut);
            }
        }

        [Fact]
        public void ExportTagsCountsTheTags()
        {
            // export-tags without file= writes tags.csv in the script folder.
            using (var run = MapRun.New().Map("load-source sample.osm", "export-tags"))
            {
                Assert.Contains("Saving tag usage statistics into file " + run.PathOf("tags.csv"), run.Output);
                // Rows come after the header, sorted by tag name and then value, each with its
                // number of occurrences. For example, two elements carry amenity=cafe.
                Assert.Equal(
                    new[]
                    {
                        "tag name, tag value, count", "\"amenity\", \"cafe\", 2", "\"highway\", \"residential\", 1", "\"landuse\", \"forest\", 1",
                        "\"name\", \"Cafe\", 1", "\"name\", \"Main Street\", 1", "\"natural\", \"water\", 1", "\"type\", \"multipolygon\", 1",
                    },
                    File.ReadAllLines(run.PathOf("tags.csv")));
                // The &quot; entities decode to real quotes in the tag value, and the CSV output
                // doubles them inside the quoted field.
                File.WriteAllText(run.PathOf("quoted.osm"), "<osm version='0.6'><node id='1' lat='46' lon='15'><tag k='name' v='The &quot;Cafe&quot;'/></node></osm>");
                run.Map("load-source quoted.osm", "export-tags file=quoted.csv");
                Assert.Contains("\"name\", \"The \"\"Cafe\"\"\", 1", File.ReadAllLines(run.PathOf("quoted.csv")));
            }
        }

        [Theory]
        [InlineData("export-osm x.osm", "No OSM file to export data from")]
        [InlineData("export-osm x.osm index=1", "The map source is not an OSM file")]
        [InlineData("export-tags", "No OSM file to export data from")]
        [InlineData("export-tags index=1", "The map source is not an OSM file")]
        [InlineData("export-tags index=2", "There is no map source with an index 2")]
        public void OsmExportsNeedAnOsmSource(string line, string error)
        {
            using (var run = MapRun.New().Map("load-source walk.gpx", line))
            {
                Assert.Contains("Script execution error (line 4): " + error, run.Output);
            }
        }
    }
}
