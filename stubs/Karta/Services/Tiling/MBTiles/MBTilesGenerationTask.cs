// Stand-in for the missing Karta renderer: renders the map's tiles into an MBTiles file (SQLite, through Mono.Data.Sqlite).
using System;
using System.Globalization;
using System.IO;
using Brejc.Common.Tasks;
using Karta.MapPainting;
using Mono.Data.Sqlite;

namespace Karta.Services.Tiling.MBTiles
{
    public class MBTilesGenerationTask : TileRenderingTaskBase, IMBTilesGenerationTask
    {
        private SqliteConnection connection;
        private SqliteTransaction transaction;

        public MBTilesGenerationTask(IMapPainter mapPainter)
            : base(mapPainter)
        {
        }

        public override string Title
        {
            get { return "Generating MBTiles"; }
        }

        protected override void BeginTiles(ITaskExecutionContext context)
        {
            string fileName = Path.GetFullPath(this.Settings.MBTilesFileName);
            Directory.CreateDirectory(Path.GetDirectoryName(fileName));
            if (File.Exists(fileName))
            {
                File.Delete(fileName);
            }

            this.connection = new SqliteConnection("Data Source=" + fileName + ";Version=3;");
            this.connection.Open();
            this.Execute("CREATE TABLE metadata (name TEXT, value TEXT)");
            this.Execute("CREATE TABLE tiles (zoom_level INTEGER, tile_column INTEGER, tile_row INTEGER, tile_data BLOB)");
            this.Execute("CREATE UNIQUE INDEX tile_index ON tiles (zoom_level, tile_column, tile_row)");
            string format = string.Equals(this.Settings.BitmapType, "jpg", StringComparison.OrdinalIgnoreCase) ? "jpg" : "png";
            this.AddMetadata("name", this.Settings.MapName ?? Path.GetFileNameWithoutExtension(fileName));
            this.AddMetadata("type", this.Settings.IsOverlayer ? "overlay" : "baselayer");
            this.AddMetadata("version", "1.1");
            this.AddMetadata("description", this.Settings.MapDescription ?? string.Empty);
            this.AddMetadata("format", format);
            this.AddMetadata("minzoom", this.Settings.MinZoom.ToString(CultureInfo.InvariantCulture));
            this.AddMetadata("maxzoom", this.Settings.MaxZoom.ToString(CultureInfo.InvariantCulture));
            this.AddMetadata(
                "bounds",
                string.Format(CultureInfo.InvariantCulture, "{0},{1},{2},{3}", this.Settings.RenderingBounds.MinX, this.Settings.RenderingBounds.MinY, this.Settings.RenderingBounds.MaxX, this.Settings.RenderingBounds.MaxY));
            if (this.Settings.MapAttribution != null)
            {
                this.AddMetadata("attribution", this.Settings.MapAttribution);
            }

            this.transaction = this.connection.BeginTransaction();
        }

        // MBTiles rows count from the south (TMS), so the XYZ row is flipped.
        protected override void SaveTile(int zoom, int tileX, int tileY, byte[] data, ITaskExecutionContext context)
        {
            using (SqliteCommand command = this.connection.CreateCommand())
            {
                command.Transaction = this.transaction;
                command.CommandText = "INSERT OR REPLACE INTO tiles (zoom_level, tile_column, tile_row, tile_data) VALUES (@z, @x, @y, @data)";
                command.Parameters.AddWithValue("@z", zoom);
                command.Parameters.AddWithValue("@x", tileX);
                command.Parameters.AddWithValue("@y", (1 << zoom) - 1 - tileY);
                command.Parameters.AddWithValue("@data", data);
                command.ExecuteNonQuery();
            }
        }

        protected override void EndTiles(ITaskExecutionContext context)
        {
            this.transaction.Commit();
            this.connection.Close();
            this.connection.Dispose();
            this.connection = null;
            context.Write("Saved tiles to '{0}'", this.Settings.MBTilesFileName);
        }

        public override void AfterFailure(ITaskExecutionContext context)
        {
            this.CloseAfterError();
        }

        public override void AfterAbortion(ITaskExecutionContext context)
        {
            this.CloseAfterError();
        }

        private void CloseAfterError()
        {
            if (this.connection != null)
            {
                this.connection.Dispose();
                this.connection = null;
            }
        }

        private void AddMetadata(string name, string value)
        {
            using (SqliteCommand command = this.connection.CreateCommand())
            {
                command.CommandText = "INSERT INTO metadata (name, value) VALUES (@name, @value)";
                command.Parameters.AddWithValue("@name", name);
                command.Parameters.AddWithValue("@value", value);
                command.ExecuteNonQuery();
            }
        }

        private void Execute(string sql)
        {
            using (SqliteCommand command = this.connection.CreateCommand())
            {
                command.CommandText = sql;
                command.ExecuteNonQuery();
            }
        }
    }
}
