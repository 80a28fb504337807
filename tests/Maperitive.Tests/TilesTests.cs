/*
 * Runs the generate-tiles and generate-mbtiles commands through a console script over MapScript's
 * map, then checks the results. It checks which z/x/y tile files appear, their colours at given
 * pixels, file timestamps, and the rows and metadata inside the written MBTiles SQLite files.
 * Tiles and TileFiles build sorted relative-path lists, so expected and actual tile sets compare
 * element by element. Query opens an MBTiles file through a SQLite provider loaded by name and
 * returns the whole result as a DataTable.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Drawing;
using System.IO;
using System.Linq;
using Xunit;

namespace Maperitive.Tests
{
    /// <summary>
    /// generate-tiles and generate-mbtiles run from a script by Maperitive.Console over the view of MapScript's map
    /// (zoom 15 tiles x 17657..17661, y 11654..11658; zoom 14 tiles x 8828..8830, y 5827..5829).
    /// </summary>
    public class TilesTests
    {
        /// <summary>
        /// Fill colours expected at sample pixels of a forest tile and a road tile.
        /// </summary>
        private const string Forest = "#8DC56C", Road = "#FCD6A4";

        [Fact]
        public void GenerateTilesWritesZoomXYTilesOfTheView()
        {
            using (var run = MapScript.Run("default", "generate-tiles tilesdir=tiles minzoom=14 maxzoom=15"))
            {
                // 34 tiles are expected: 3x3 = 9 at zoom 14 plus 5x5 = 25 at zoom 15.
                Assert.Contains("Generated 34 tiles", run.Output);
                var expected = Tiles(14, 8828, 8830, 5827, 5829).Concat(Tiles(15, 17657, 17661, 11654, 11658));
                Assert.Equal(expected.OrderBy(t => t), TileFiles(run.PathOf("tiles")));
                MapScript.AssertColor(Forest, run.PathOf("tiles/15/17658/11656.png"), 196, 200);
                MapScript.AssertColor(Road, run.PathOf("tiles/15/17660/11656.png"), 200, 242);
            }
        }

        [Fact]
        public void GenerateTilesLeavesOutPartialAndSmallTiles()
        {
            using (var run = MapScript.Run("default", "generate-tiles tilesdir=all minzoom=15 maxzoom=15", "generate-tiles tilesdir=whole minzoom=15 maxzoom=15 exclude-partial=true"))
            {
                // exclude-partial drops the outer ring of the 5x5 zoom-15 grid, leaving the fully
                // covered inner 3x3.
                Assert.Equal(Tiles(15, 17658, 17660, 11655, 11657).OrderBy(t => t), TileFiles(run.PathOf("whole")));
                // The smallest tile file is taken as the size of an empty tile, so any larger tile
                // has something drawn on it.
                long blank = Directory.GetFiles(run.PathOf("all"), "*.png", SearchOption.AllDirectories).Min(f => new FileInfo(f).Length);
                var drawn = TileFiles(run.PathOf("all")).Where(t => new FileInfo(Path.Combine(run.PathOf("all"), t)).Length > blank).ToList();

                // A threshold one byte above the empty size must skip every empty tile and keep
                // exactly the drawn ones.
                run.Script(MapScript.Lines("default", "generate-tiles tilesdir=big minzoom=15 maxzoom=15 min-tile-file-size=" + (blank + 1)));
                // Out of 25 tiles, at least one must be drawn and at least one empty, or the size
                // comparison proves nothing.
                Assert.InRange(drawn.Count, 1, 24);
                Assert.Equal(drawn, TileFiles(run.PathOf("big")));
            }
        }

        [Fact]
        public void GenerateTilesWithFingerprintsKeepsUnchangedTiles()
        {
            using (var run = MapScript.Run("default", "generate-tiles tilesdir=tiles minzoom=14 maxzoom=14"))
            {
                string tile = run.PathOf("tiles/14/8829/5828.png");
                DateTime old = new DateTime(2001, 1, 1);
                // The back-dated timestamp shows whether the next run rewrites the file: with
                // use-fprint the unchanged tile keeps it, and without it the tile is written
                // again.
                File.SetLastWriteTime(tile, old);
                run.Script(MapScript.Lines("default", "generate-tiles tilesdir=tiles minzoom=14 maxzoom=14 use-fprint=true"));
                Assert.Equal(old, File.GetLastWriteTime(tile));
                run.Script(MapScript.Lines("default", "generate-tiles tilesdir=tiles minzoom=14 maxzoom=14"));
                Assert.NotEqual(old, File.GetLastWriteTime(tile));
            }
        }

        [Fact]
        public void GenerateMBTilesStoresTheTilesInTmsRows()
        {
            using (var run = MapScript.Run(
                "default",
                "generate-mbtiles file=t/map.mbtiles minzoom=14 maxzoom=15 map-name=Test map-desc=\"A small test\"",
                "generate-mbtiles file=t/photo.mbtiles minzoom=14 maxzoom=14 bitmap-type=JPG"))
            {
                Assert.Equal(34, Query(run.PathOf("t/map.mbtiles"), "SELECT * FROM tiles").Rows.Count);
                // MBTiles rows count from the bottom, so the row is 2^15 - 1 - 11656 = 21111 for
                // tile y 11656 at zoom 15.
                var tile = (byte[])Query(run.PathOf("t/map.mbtiles"), "SELECT tile_data FROM tiles WHERE zoom_level = 15 AND tile_column = 17658 AND tile_row = " + (32767 - 11656)).Rows[0][0];
                using (var bitmap = new Bitmap(new MemoryStream(tile)))
                {
                    MapScript.AssertColor(Forest, bitmap, 196, 200);
                }

                var metadata = Query(run.PathOf("t/map.mbtiles"), "SELECT name, value FROM metadata").Rows.Cast<DataRow>().ToDictionary(r => (string)r[0], r => (string)r[1]);
                Assert.Equal("Test", metadata["name"]);
                Assert.Equal("A small test", metadata["description"]);
                Assert.Equal("png", metadata["format"]);

                Assert.Equal("jpg", Query(run.PathOf("t/photo.mbtiles"), "SELECT value FROM metadata WHERE name = 'format'").Rows[0][0]);
                var jpegs = Query(run.PathOf("t/photo.mbtiles"), "SELECT tile_data FROM tiles").Rows.Cast<DataRow>().Select(r => (byte[])r[0]).ToList();
                Assert.Equal(9, jpegs.Count);
                // JPEG data starts with the FF D8 start-of-image marker.
                Assert.All(jpegs, j => Assert.Equal(new byte[] { 0xFF, 0xD8 }, j.Take(2)));
            }
        }

        [Theory]
        [InlineData("generate-tiles minzoom=5 maxzoom=3", "maxzoom cannot be less than minzoom")]
        [InlineData("generate-tiles min-tile-file-size=-1", "min-tile-file-size must be a non-negative value")]
        [InlineData("generate-tiles color-depth=8", "Only 32-bit color depth is supported when running Maperitive on Mono. Sorry.")]
        [InlineData("generate-mbtiles bitmap-type=GIF", "Unsupported bitmap type. Only PNG and JPG are allowed.")]
        public void TileCommandsRefuseWrongArguments(string line, string message)
        {
            // Each argument check runs alone without a map, and the console must exit with code 1.
            using (var run = new ConsoleRun().Script(line))
            {
                Assert.Contains(message, run.Output);
                Assert.Equal(1, run.ExitCode);
            }
        }

        private static string[] Tiles(int zoom, int minX, int maxX, int minY, int maxY)
        {
            // Paths are produced x-major as "zoom/x/y.png" over inclusive ranges, so 8828..8830 by
            // 5827..5829 gives 9 paths.
            return Enumerable.Range(minX, maxX - minX + 1).SelectMany(x => Enumerable.Range(minY, maxY - minY + 1).Select(y => zoom + "/" + x + "/" + y + ".png")).ToArray();
        }

        private static string[] TileFiles(string dir)
        {
            // Strips the folder and its separator and turns backslashes into slashes, so paths
            // match the form Tiles builds.
            return Directory.GetFiles(dir, "*", SearchOption.AllDirectories).Select(f => f.Substring(dir.Length + 1).Replace('\\', '/')).OrderBy(f => f).ToArray();
        }

        private static DataTable Query(string file, string sql)
        {
            // The provider type is resolved by name at run time, and a missing assembly throws
            // here instead of returning null.
            Type type = Type.GetType("Mono.Data.Sqlite.SqliteConnection, Mono.Data.Sqlite, Version=4.0.0.0, Culture=neutral, PublicKeyToken=0738eb9f132ed756", true);
            using (var connection = (DbConnection)Activator.CreateInstance(type, "Data Source=" + file))
            using (var command = connection.CreateCommand())
            {
                connection.Open();
                command.CommandText = sql;
                var table = new DataTable();
                // Loading fills the table before the connection is disposed, so the returned rows
                // stay usable afterwards.
                table.Load(command.ExecuteReader());
                return table;
            }
        }
    }
}
