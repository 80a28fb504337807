using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Text;
using Deska.Texo;
using Deska.Texo.WinForms;
using Maperitive.Services.MapDataSourceLoading;
using Xunit;

namespace Maperitive.Tests
{
    /// <summary>
    /// The desktop program, Maperitive.exe, started as a user starts it, and its open dialog.
    /// </summary>
    public class DesktopTests
    {
        // The map display draws its labels on the GUI thread while the export draws them on the script's: both go through GDI+ text drawing.
        [Fact]
        public void ExitAfterRunsTheScriptThatExportsTheBitmap()
        {
            var osm = new StringBuilder("<osm version='0.6'><node id='1' lat='46.009' lon='15.013'/><node id='2' lat='46.009' lon='15.017'/><node id='3' lat='46.011' lon='15.017'/>"
                + "<node id='4' lat='46.011' lon='15.013'/><way id='1'><nd ref='1'/><nd ref='2'/><nd ref='3'/><nd ref='4'/><nd ref='1'/><tag k='landuse' v='forest'/></way>");
            Random random = new Random(1);
            for (int i = 10; i < 410; i++)
            {
                double lat = 46 + (random.NextDouble() * 0.02), lon = 15 + (random.NextDouble() * 0.03);
                if (Math.Abs(lat - 46.01) > 0.003 || Math.Abs(lon - 15.015) > 0.006)
                {
                    osm.AppendFormat(CultureInfo.InvariantCulture, "<node id='{0}' lat='{1}' lon='{2}'><tag k='place' v='village'/><tag k='name' v='Village {0}'/></node>", i, lat, lon);
                }
            }

            using (var run = new ConsoleRun())
            {
                File.WriteAllText(run.PathOf("villages.osm"), osm.Append("</osm>").ToString());
                run.Desktop("use-script-dir", "use-ruleset alias=default", "load-source villages.osm", "move-pos x=15.015 y=46.01 zoom=15", "export-bitmap file=map.png");
                Assert.True(run.ExitCode == 0, run.Output);
                using (var bitmap = new Bitmap(run.PathOf("map.png")))
                {
                    MapScript.AssertColor("#8DC56C", bitmap, bitmap.Width / 2, bitmap.Height / 2);
                }
            }
        }

        [Fact]
        public void OpenDialogPatternsMatchBothCasesOfTheLoadersExtensions()
        {
            var settings = new ChooseFilesDialogSettings();
            var osm = new OsmFileTypeRegistration();
            settings.AddFilterItem(osm.FileTypeDescriptionPlural, osm.FileTypeExtensions);
            settings.AddFilterItem("All files", new[] { "*" });

            Assert.Equal("OSM files (*.osm, *.osm.bz2, *.pbf)|*.osm;*.OSM;*.osm.bz2;*.OSM.BZ2;*.pbf;*.PBF|All files|*.*", WinFormsTexoFactory.DialogFilter(settings));
        }
    }
}
