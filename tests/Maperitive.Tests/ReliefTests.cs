/*
 * Builds a synthetic elevation tile once per test class, runs Maperitive.Console scripts against
 * it, and checks output text, exit codes, sampled bitmap pixels and the vertices of exported
 * COLLADA meshes. xUnit creates HillDem before the first ReliefTests test, and its Dispose deletes
 * the tile folder after the last one. HillDem.Run prepends lines that centre a wireframe map on
 * the peak. Px turns metres from the peak into pixel positions in that view, so expected colours
 * and contour positions follow from the cone formula.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace Maperitive.Tests
{
    /// <summary>
    /// A synthetic SRTM3 tile N46E014 in the default DEM source's folder: a cone hill at 14.5, 46.5, 1000 m high, falling
    /// 1 m every 5 m to 0 at 5 km. The console's 1000x1000 view at zoom 13 centred on the peak shows 13.154 m a pixel.
    /// </summary>
    public sealed class HillDem : IDisposable
    {
        /// <summary>
        /// Ground metres per pixel at zoom 13 around latitude 46.5. Px divides by it, so it must
        /// match the view that Run sets up with move-pos.
        /// </summary>
        public const double MetresPerPixel = 13.154;
        /// <summary>
        /// The tile is written only to this SRTMV3R3 folder, which is why switching to srtm1 finds
        /// no coverage.
        /// </summary>
        private readonly string dir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Cache", "DEM", "SRTMV3R3");

        public HillDem()
        {
            Directory.CreateDirectory(this.dir);
            // The tile is 1201 by 1201 samples of two bytes each, covering one degree in 1200
            // steps of 1/1200 degree.
            byte[] bytes = new byte[1201 * 1201 * 2];
            for (int row = 0; row < 1201; row++)
            {
                for (int col = 0; col < 1201; col++)
                {
                    // Row 0 is the northern edge at latitude 47 and column 0 is the western edge
                    // at longitude 14, so latitude falls as row grows. The peak at 14.5, 46.5
                    // lands on row 600, column 600.
                    short e = (short)Math.Round(Elevation(14 + (col / 1200.0), 47 - (row / 1200.0)));
                    // Samples are big-endian signed 16-bit values, high byte first. Elevations
                    // here stay within 0..1000, so the short cast cannot overflow.
                    bytes[((row * 1201) + col) * 2] = (byte)(e >> 8);
                    bytes[(((row * 1201) + col) * 2) + 1] = (byte)e;
                }
            }

            File.WriteAllBytes(Path.Combine(this.dir, "N46E014.hgt"), bytes);
        }

        /// <summary>
        /// Each run starts in the script's folder with the wireframe ruleset and the view centred
        /// on the peak at zoom 13, which Px and MetresPerPixel assume. The test's own lines follow.
        /// </summary>
        public static ConsoleRun Run(params string[] lines)
        {
            return new ConsoleRun().Script(new[] { "use-script-dir", "use-ruleset alias=wireframe", "move-pos x=14.5 y=46.5 zoom=13" }.Concat(lines).ToArray());
        }

        /// <summary>
        /// Maps metres from the peak to a coordinate in the 1000-pixel view, whose centre is 500.
        /// Used as a y value it counts metres south, because rows grow downward. For example, 2000
        /// m gives 500 + round(152.04) = 652, and -2000 m gives 348.
        /// </summary>
        public static int Px(double metres)
        {
            return 500 + (int)Math.Round(metres / MetresPerPixel);
        }

        public void Dispose()
        {
            // The recursive delete removes the tile after the last test of the class that shares
            // this fixture.
            Directory.Delete(this.dir, true);
        }

        private static double Elevation(double lon, double lat)
        {
            // Converts degree offsets to metres: 111320 m per degree of longitude scaled by the
            // cosine of 46.5°, and 110540 m per degree of latitude.
            double dx = (lon - 14.5) * 111320 * Math.Cos(46.5 * Math.PI / 180), dy = (lat - 46.5) * 110540;
            // A cone 1000 m high that loses 1 m per 5 m of distance, clamped at 0. At 2000 m out
            // it is 600 m high, and from 5000 m on the ground is flat.
            return Math.Max(0, 1000 - (Math.Sqrt((dx * dx) + (dy * dy)) / 5));
        }
    }

    /// <summary>
    /// set-dem-source, generate-relief-*, generate-hypsometric, generate-contours and export-3d run from a script by Maperitive.Console.
    /// </summary>
    public class ReliefTests : IClassFixture<HillDem>
    {
        [Fact]
        public void SetDemSourceSwitchesTheSourceAndAllDemJobsReportMissingCoverage()
        {
            // srtm1 is a known source with no tile here, so each of the three DEM jobs reports
            // missing coverage. The unknown name on the last line makes the run exit with 1.
            using (var run = HillDem.Run("set-dem-source name=srtm1", "generate-relief-standard", "generate-contours", "export-3d", "set-dem-source name=nope"))
            {
                Assert.Contains("The DEM source has been set.", run.Output);
                // Counting matching output lines makes each of the three jobs report the message
                // once.
                Assert.Equal(3, run.Output.Split('\n').Count(l => l.Contains("There is no 'SRTM1' DEM coverage for the requested area.")));
                Assert.Contains("Unknown DEM source 'nope'", run.Output);
                Assert.Equal(1, run.ExitCode);
            }
        }

        [Fact]
        public void GenerateReliefStandardShadesTheSlopesAwayFromTheSun()
        {
            using (var run = HillDem.Run("generate-relief-standard", "list-sources", "export-bitmap file=map.png"))
            using (var bitmap = new Bitmap(run.PathOf("map.png")))
            {
                Assert.Matches(@"1: image 'relief_\d{8}_\d{6}\S*\.png'", run.Output);
                // (652, 652) is 2000 m south and 2000 m east of the peak, about 2828 m away and
                // still on the slope, and (348, 348) mirrors it to the north-west. With the
                // default sun only the south-east slope is grey. (880, 880) is on flat ground
                // beyond 5000 m and stays white.
                AssertRgb(200, 200, 200, bitmap.GetPixel(HillDem.Px(2000), HillDem.Px(2000)));
                AssertRgb(255, 255, 255, bitmap.GetPixel(HillDem.Px(-2000), HillDem.Px(-2000)));
                AssertRgb(255, 255, 255, bitmap.GetPixel(HillDem.Px(5000), HillDem.Px(5000)));
            }

            // With the sun at azimuth 135 the shading moves to the north-west slope, tinted with
            // the given colour, while the south-east slope turns white.
            using (var run = HillDem.Run("generate-relief-standard sun-azimuth=135 sun-altitude=45 color=#FF0000 intensity=2", "export-bitmap file=map.png"))
            using (var bitmap = new Bitmap(run.PathOf("map.png")))
            {
                AssertRgb(255, 145, 145, bitmap.GetPixel(HillDem.Px(-2000), HillDem.Px(-2000)));
                AssertRgb(255, 255, 255, bitmap.GetPixel(HillDem.Px(2000), HillDem.Px(2000)));
            }
        }

        [Fact]
        public void GenerateReliefBrireraShadesTheSunnySlopesLightly()
        {
            using (var run = HillDem.Run("generate-relief-brirera", "list-sources", "export-bitmap file=map.png"))
            using (var bitmap = new Bitmap(run.PathOf("map.png")))
            {
                Assert.Contains("1: image 'relief_", run.Output);
                // Unlike the standard relief, the sunny north-west slope is also lightly shaded
                // (234), while the south-east slope is about as dark.
                AssertRgb(197, 197, 197, bitmap.GetPixel(HillDem.Px(2000), HillDem.Px(2000)));
                AssertRgb(234, 234, 234, bitmap.GetPixel(HillDem.Px(-2000), HillDem.Px(-2000)));
                AssertRgb(255, 255, 255, bitmap.GetPixel(HillDem.Px(5000), HillDem.Px(5000)));
            }
        }

        [Fact]
        public void GenerateReliefSlopeShadingShadesEverySlopeAlike()
        {
            using (var run = HillDem.Run("generate-relief-slopeshading color=#FF0000 intensity=2 sample-rate=2", "list-sources", "export-bitmap file=map.png"))
            using (var bitmap = new Bitmap(run.PathOf("map.png")))
            {
                Assert.Contains("1: image 'relief_", run.Output);
                // Slope shading ignores the sun: both diagonal slopes are equally steep on the
                // cone and get the same red tint.
                AssertRgb(255, 127, 127, bitmap.GetPixel(HillDem.Px(2000), HillDem.Px(2000)));
                AssertRgb(255, 127, 127, bitmap.GetPixel(HillDem.Px(-2000), HillDem.Px(-2000)));
                AssertRgb(255, 255, 255, bitmap.GetPixel(HillDem.Px(5000), HillDem.Px(5000)));
            }
        }

        [Fact]
        public void GenerateHypsometricColoursFollowTheRampsBehindTheMap()
        {
            using (var run = HillDem.Run("generate-hypsometric ramps=\"0:#0000FF;1000:#FF0000\"", "list-sources", "export-bitmap file=map.png"))
            using (var bitmap = new Bitmap(run.PathOf("map.png")))
            {
                Assert.Contains("1: image 'relief_", run.Output);
                // With ramps of 0 blue and 1000 red, the peak at the centre is pure red. Px(2500)
                // is column 690, where the cone stands at 500 m, halfway up the ramp, giving about
                // (128, 0, 127). Column 956 is 6000 m out at 0 m and is pure blue.
                AssertRgb(255, 0, 0, bitmap.GetPixel(500, 500));
                AssertRgb(128, 0, 127, bitmap.GetPixel(HillDem.Px(2500), 500));
                AssertRgb(0, 0, 255, bitmap.GetPixel(HillDem.Px(6000), 500));
            }

            using (var run = HillDem.Run("generate-hypsometric", "export-bitmap file=map.png"))
            using (var bitmap = new Bitmap(run.PathOf("map.png")))
            {
                // Without ramps the default ones apply. 1500 m east the cone is 700 m high, and
                // the flat 0 m ground stays white.
                AssertRgb(245, 250, 196, bitmap.GetPixel(HillDem.Px(1500), 500));
                AssertRgb(255, 255, 255, bitmap.GetPixel(HillDem.Px(6000), 500));
            }

            using (var run = MapScript.Run("default", "generate-hypsometric ramps=\"0:#0000FF;1000:#FF0000\"", "export-bitmap file=map.png"))
            {
                MapScript.AssertColor("#8DC56C", run.PathOf("map.png"), 260, 500);
                MapScript.AssertColor("#0000FF", run.PathOf("map.png"), 450, 800);
            }
        }

        [Fact]
        public void GenerateContoursDrawsLinesWhereTheElevationCrossesTheInterval()
        {
            using (var run = HillDem.Run("generate-contours interval=100", "list-sources", "export-bitmap file=map.png"))
            using (var bitmap = new Bitmap(run.PathOf("map.png")))
            {
                Assert.Contains("1: contours", run.Output);
                // Level L crosses the row through the peak 5 * (1000 - L) metres east, so 100 m is
                // at 4500 m. Halfway between levels, at 5 * (1050 - L) metres (50 m for L = 100),
                // no line may appear.
                for (int level = 100; level < 1000; level += 100)
                {
                    Assert.True(HasLine(bitmap, 5 * (1000 - level)), "contour " + level);
                    Assert.False(HasLine(bitmap, 5 * (1050 - level)), "between contours " + level);
                }
            }

            using (var run = HillDem.Run("generate-contours interval=200 min-ele=300 max-ele=700", "export-bitmap file=map.png"))
            using (var bitmap = new Bitmap(run.PathOf("map.png")))
            {
                // Of the levels 100 to 900, only multiples of 200 within 300..700 are drawn, so
                // exactly 400 and 600 show a line.
                Assert.Equal(new[] { 400, 600 }, Enumerable.Range(1, 9).Select(i => i * 100).Where(level => HasLine(bitmap, 5 * (1000 - level))));
            }
        }

        [Fact]
        public void Export3DWritesAColladaMeshThatFollowsTheDem()
        {
            using (var run = HillDem.Run("export-3d output-dir=d3", "export-3d output-dir=small ele-ratio=2 mesh-points=1000"))
            {
                Assert.Contains("2 files were generated.", run.Output);
                Assert.True(File.Exists(run.PathOf("d3/Maperitive3D.png")));
                // Vertices are compared with the cone formula directly, so mesh x and y must be in
                // metres and heights unscaled.
                double[][] mesh = Mesh(run.PathOf("d3/Maperitive3D.dae"));
                // The highest vertex is taken as the peak. Every vertex must lie within 10 m of
                // the cone height at its horizontal distance from that peak.
                double[] peak = mesh.OrderBy(v => v[2]).Last();
                Assert.Equal(1000, peak[2]);
                Assert.All(mesh, v => Assert.InRange(v[2] - Math.Max(0, 1000 - (Math.Sqrt(Math.Pow(v[0] - peak[0], 2) + Math.Pow(v[1] - peak[1], 2)) / 5)), -10, 10));

                double[][] small = Mesh(run.PathOf("small/Maperitive3D.dae"));
                // mesh-points=1000 must yield between 500 and 1000 vertices, and ele-ratio=2 lifts
                // the peak into 1800..2000.
                Assert.InRange(small.Length, 500, 1000);
                Assert.InRange(small.Max(v => v[2]), 1800, 2000);
            }
        }

        [Fact]
        public void ReliefCommandsRefuseBadArguments()
        {
            var cases = new[]
            {
                new[] { "generate-relief-standard sample-rate=0.5", "The sample rate value must be a real value greater or equal than 1." },
                new[] { "generate-hypsometric ramps=\"0:#0000FF\"", "Invalid color ramps definition: not enough ramps specified" },
                new[] { "generate-hypsometric ramps=\"0:#0000FF;1000\"", "Invalid color ramps definition\n" },
                new[] { "generate-hypsometric ramps=\"0:#0000FF;high:#FF0000\"", "Invalid color ramps definition: invalid elevation" },
                new[] { "generate-hypsometric ramps=\"0:#0000FF;1000: \"", "Invalid color ramps definition: color was not specified" },
                new[] { "generate-hypsometric ramps=\"0:#0000FF;1000:nocolor\"", "Invalid color ramps definition: invalid color" },
            };
            foreach (string[] c in cases)
            {
                using (var run = HillDem.Run(c[0]))
                {
                    // Carriage returns are stripped so that expected texts containing a newline
                    // match Windows line endings too. One such text is the bare ramps message that
                    // must end right there.
                    Assert.Contains(c[1], run.Output.Replace("\r", string.Empty));
                    // Each bad argument fails the run with exit code 1.
                    Assert.Equal(1, run.ExitCode);
                }
            }

            // Without HillDem.Run's prelude no ruleset has been loaded, so generate-contours
            // refuses to run.
            using (var run = new ConsoleRun().Script("generate-contours"))
            {
                Assert.Contains("You have not loaded any rulesets.", run.Output);
            }
        }

        private static void AssertRgb(int r, int g, int b, Color actual)
        {
            // The tolerance is the sum of absolute channel differences, up to 12. For example,
            // 250,150,148 against 255,145,145 differs by 13 and fails. The message shows the
            // actual colour.
            Assert.True(Math.Abs(actual.R - r) + Math.Abs(actual.G - g) + Math.Abs(actual.B - b) <= 12, actual.ToString());
        }

        private static bool HasLine(Bitmap bitmap, double metresEastOfPeak)
        {
            // Searches pixel row 500, the row through the peak, in a five-column window centred on
            // the expected column. A line up to two pixels off still counts, which is about 26 m
            // or 5 m of height. Any pixel with brightness below 0.8 counts as a line.
            int x = HillDem.Px(metresEastOfPeak);
            return Enumerable.Range(x - 2, 5).Any(px => bitmap.GetPixel(px, 500).GetBrightness() < 0.8);
        }

        private static double[][] Mesh(string daeFile)
        {
            XNamespace c = "http://www.collada.org/2005/11/COLLADASchema";
            // Reads the float_array with id terrain-positions-array in the COLLADA namespace.
            // First throws if no such element exists.
            string positions = XDocument.Load(daeFile).Descendants(c + "float_array").First(a => (string)a.Attribute("id") == "terrain-positions-array").Value;
            double[] values = positions.Split(' ').Select(v => double.Parse(v, CultureInfo.InvariantCulture)).ToArray();
            // Groups the flat list into x, y, z triples. Leftover values short of a full triple
            // are dropped by the integer division.
            return Enumerable.Range(0, values.Length / 3).Select(i => new[] { values[3 * i], values[(3 * i) + 1], values[(3 * i) + 2] }).ToArray();
        }
    }
}
