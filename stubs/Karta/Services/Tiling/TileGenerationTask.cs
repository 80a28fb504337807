// Stand-in for the missing Karta renderer: renders the map into Web Mercator tiles (zoom/x/y.png), one System.Drawing bitmap each.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Security.Cryptography;
using Brejc.Cartography;
using Brejc.Common.Tasks;
using Brejc.Geometry;
using Brejc.Rasters;
using Brejc.SpatialReferencing;
using Karta.DataSources.WebMaps;
using Karta.MapPainting;
using Karta.MapProjections.WebMercator;
using Karta.Painting.Gdi;

namespace Karta.Services.Tiling
{
    public abstract class TileRenderingTaskBase : TaskBase
    {
        private readonly IMapPainter mapPainter;

        protected TileRenderingTaskBase(IMapPainter mapPainter)
        {
            this.mapPainter = mapPainter;
        }

        public IMap SourceMap { get; set; }

        public TileGenerationSettings Settings { get; set; }

        public Func<int, int, int, int, int, bool> TileGenerationFilter { get; set; }

        public override TaskType TaskType
        {
            get { return TaskType.LongRunning; }
        }

        public override bool RequiresUserInput()
        {
            return false;
        }

        public override void ExecuteTask(ITaskExecutionContext context)
        {
            List<PointD2[]> polygons = this.Settings.PolyFileName != null ? ReadPolyFile(this.Settings.PolyFileName) : null;
            int tileSize = 256 * Math.Max(1, this.Settings.Resolution);
            int subpixel = Math.Max(1, this.Settings.SubpixelPrecision);
            this.BeginTiles(context);
            int count = 0;
            using (IMap map = this.SourceMap.CreateCopy())
            {
                for (int zoom = this.Settings.MinZoom; zoom <= this.Settings.MaxZoom; zoom++)
                {
                    int minX, minY, maxX, maxY;
                    TileRange(this.Settings.RenderingBounds, zoom, this.Settings.ExcludePartialTiles, out minX, out minY, out maxX, out maxY);
                    context.Write("Generating tiles for zoom level {0} ({1} tiles)", zoom, Math.Max(0, maxX - minX + 1) * Math.Max(0, maxY - minY + 1));
                    for (int tileX = minX; tileX <= maxX; tileX++)
                    {
                        for (int tileY = minY; tileY <= maxY; tileY++)
                        {
                            if (context.ShouldAbort)
                            {
                                this.EndTiles(context);
                                return;
                            }

                            if ((this.TileGenerationFilter != null && !this.TileGenerationFilter(zoom, tileX, tileY, 1, 1))
                                || (polygons != null && !TileTouchesPolygons(polygons, zoom, tileX, tileY)))
                            {
                                continue;
                            }

                            using (Bitmap tile = this.RenderTile(map, zoom, tileX, tileY, tileSize, subpixel))
                            {
                                if (this.Settings.TileSaveFilter != null && !this.Settings.TileSaveFilter(CreateWebMapTile(tile, zoom, tileX, tileY)))
                                {
                                    continue;
                                }

                                byte[] data = Encode(tile, this.Settings.BitmapType);
                                if (this.Settings.MinTileFileSize.HasValue && data.Length < this.Settings.MinTileFileSize.Value)
                                {
                                    continue;
                                }

                                this.SaveTile(zoom, tileX, tileY, data, context);
                                count++;
                            }
                        }
                    }
                }
            }

            this.EndTiles(context);
            context.Write("Generated {0} tiles", count);
        }

        protected abstract void BeginTiles(ITaskExecutionContext context);

        protected abstract void SaveTile(int zoom, int tileX, int tileY, byte[] data, ITaskExecutionContext context);

        protected abstract void EndTiles(ITaskExecutionContext context);

        public static int LonToTileX(double lon, int zoom)
        {
            int n = 1 << zoom;
            return Math.Max(0, Math.Min(n - 1, (int)Math.Floor((lon + 180) / 360 * n)));
        }

        public static int LatToTileY(double lat, int zoom)
        {
            int n = 1 << zoom;
            lat = Math.Max(-SphericalMercator.MaxLatitude, Math.Min(SphericalMercator.MaxLatitude, lat)) * Math.PI / 180;
            double y = (1 - Math.Log(Math.Tan(lat) + 1 / Math.Cos(lat)) / Math.PI) / 2 * n;
            return Math.Max(0, Math.Min(n - 1, (int)Math.Floor(y)));
        }

        // The lon/lat bounds of a tile.
        public static Bounds2 TileBounds(int zoom, int tileX, int tileY)
        {
            double n = 1 << zoom;
            double size = 2 * SphericalMercator.HalfCircumference / n;
            PointD2 min = SphericalMercator.ToLonLat(-SphericalMercator.HalfCircumference + tileX * size, SphericalMercator.HalfCircumference - (tileY + 1) * size);
            PointD2 max = SphericalMercator.ToLonLat(-SphericalMercator.HalfCircumference + (tileX + 1) * size, SphericalMercator.HalfCircumference - tileY * size);
            return new Bounds2(min.X, min.Y, max.X, max.Y);
        }

        private static void TileRange(Bounds2 bounds, int zoom, bool excludePartial, out int minX, out int minY, out int maxX, out int maxY)
        {
            minX = LonToTileX(bounds.MinX, zoom);
            maxX = LonToTileX(bounds.MaxX, zoom);
            minY = LatToTileY(bounds.MaxY, zoom);
            maxY = LatToTileY(bounds.MinY, zoom);
            if (excludePartial)
            {
                if (TileBounds(zoom, minX, minY).MinX < bounds.MinX)
                {
                    minX++;
                }

                if (TileBounds(zoom, maxX, minY).MaxX > bounds.MaxX)
                {
                    maxX--;
                }

                if (TileBounds(zoom, minX, minY).MaxY > bounds.MaxY)
                {
                    minY++;
                }

                if (TileBounds(zoom, minX, maxY).MinY < bounds.MinY)
                {
                    maxY--;
                }
            }
        }

        private static WebMapTile CreateWebMapTile(Bitmap tile, int zoom, int tileX, int tileY)
        {
            double size = 2 * SphericalMercator.HalfCircumference / (1 << zoom);
            BitmapGeorefData georef = new BitmapGeorefData
            {
                Srid = Srids.WebMercator,
                Origin = new PointD2(-SphericalMercator.HalfCircumference + tileX * size, SphericalMercator.HalfCircumference - tileY * size),
                CellWidth = size / tile.Width,
                CellHeight = -size / tile.Height,
            };
            return new WebMapTile(tile, georef, zoom, tileX, tileY);
        }

        private Bitmap RenderTile(IMap map, int zoom, int tileX, int tileY, int tileSize, int subpixel)
        {
            float scale = tileSize / 256f * subpixel;
            WebMercatorProjection projection = new WebMercatorProjection(new VirtualMapViewport(256, 256, scale));
            double size = 2 * SphericalMercator.HalfCircumference / (1 << zoom);
            projection.SetView(-SphericalMercator.HalfCircumference + (tileX + 0.5) * size, SphericalMercator.HalfCircumference - (tileY + 0.5) * size, zoom);
            map.MapProjection = projection;
            Bitmap big = new Bitmap(tileSize * subpixel, tileSize * subpixel, PixelFormat.Format32bppArgb);
            using (GdiPainter painter = new GdiPainter(big, scale, 0, 0))
            {
                this.mapPainter.PaintMap(map, painter, null, new MapRenderingSettings());
            }

            if (subpixel == 1)
            {
                return big;
            }

            using (big)
            {
                return Downsample(big, tileSize, tileSize);
            }
        }

        public static Bitmap Downsample(Bitmap source, int width, int height)
        {
            Bitmap result = new Bitmap(width, height, PixelFormat.Format32bppArgb);
            using (Graphics g = Graphics.FromImage(result))
            {
                g.InterpolationMode = InterpolationMode.HighQualityBicubic;
                g.DrawImage(source, 0, 0, width, height);
            }

            return result;
        }

        public static byte[] Encode(Bitmap bitmap, string bitmapType)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                bool jpeg = string.Equals(bitmapType, "jpg", StringComparison.OrdinalIgnoreCase) || string.Equals(bitmapType, "jpeg", StringComparison.OrdinalIgnoreCase);
                bitmap.Save(stream, jpeg ? ImageFormat.Jpeg : ImageFormat.Png);
                return stream.ToArray();
            }
        }

        // Reads an Osmosis polygon filter file: a name, then sections of "lon lat" lines closed by END (sections starting with ! are holes, skipped).
        private static List<PointD2[]> ReadPolyFile(string fileName)
        {
            List<PointD2[]> polygons = new List<PointD2[]>();
            List<PointD2> current = null;
            bool hole = false;
            foreach (string rawLine in File.ReadAllLines(fileName))
            {
                string line = rawLine.Trim();
                if (line.Length == 0)
                {
                    continue;
                }

                if (string.Equals(line, "END", StringComparison.OrdinalIgnoreCase))
                {
                    if (current != null && !hole)
                    {
                        polygons.Add(current.ToArray());
                    }

                    current = null;
                    continue;
                }

                string[] parts = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                double lon, lat;
                if (current != null && parts.Length >= 2
                    && double.TryParse(parts[0], NumberStyles.Float, CultureInfo.InvariantCulture, out lon)
                    && double.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out lat))
                {
                    current.Add(new PointD2(lon, lat));
                }
                else if (current == null)
                {
                    current = new List<PointD2>();
                    hole = line.StartsWith("!", StringComparison.Ordinal);
                }
            }

            return polygons;
        }

        private static bool TileTouchesPolygons(List<PointD2[]> polygons, int zoom, int tileX, int tileY)
        {
            Bounds2 tile = TileBounds(zoom, tileX, tileY);
            foreach (PointD2[] polygon in polygons)
            {
                if (IsInside(polygon, tile.Center.X, tile.Center.Y))
                {
                    return true;
                }

                foreach (PointD2 point in polygon)
                {
                    if (tile.Contains(point.X, point.Y))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        private static bool IsInside(PointD2[] polygon, double x, double y)
        {
            bool inside = false;
            for (int i = 0, j = polygon.Length - 1; i < polygon.Length; j = i++)
            {
                if ((polygon[i].Y > y) != (polygon[j].Y > y)
                    && x < (polygon[j].X - polygon[i].X) * (y - polygon[i].Y) / (polygon[j].Y - polygon[i].Y) + polygon[i].X)
                {
                    inside = !inside;
                }
            }

            return inside;
        }
    }

    // Writes the tiles as files <tiles dir>/<zoom>/<x>/<y>.png.
    public class TileGenerationTask : TileRenderingTaskBase, ITileGenerationTask
    {
        public TileGenerationTask(IMapPainter mapPainter)
            : base(mapPainter)
        {
        }

        public override string Title
        {
            get { return "Generating tiles"; }
        }

        protected override void BeginTiles(ITaskExecutionContext context)
        {
            Directory.CreateDirectory(this.Settings.TileStorageRootDirectory);
        }

        protected override void SaveTile(int zoom, int tileX, int tileY, byte[] data, ITaskExecutionContext context)
        {
            string extension = string.Equals(this.Settings.BitmapType, "jpg", StringComparison.OrdinalIgnoreCase) ? ".jpg" : ".png";
            string dir = Path.Combine(Path.Combine(this.Settings.TileStorageRootDirectory, zoom.ToString(CultureInfo.InvariantCulture)), tileX.ToString(CultureInfo.InvariantCulture));
            string fileName = Path.Combine(dir, tileY.ToString(CultureInfo.InvariantCulture) + extension);
            if (this.Settings.UseFingerprinting && File.Exists(fileName) && SameContents(File.ReadAllBytes(fileName), data))
            {
                return;
            }

            Directory.CreateDirectory(dir);
            File.WriteAllBytes(fileName, data);
            if (this.Settings.AfterTileSaveAction != null)
            {
                this.Settings.AfterTileSaveAction(fileName);
            }
        }

        protected override void EndTiles(ITaskExecutionContext context)
        {
        }

        private static bool SameContents(byte[] a, byte[] b)
        {
            using (MD5 md5 = MD5.Create())
            {
                return Convert.ToBase64String(md5.ComputeHash(a)) == Convert.ToBase64String(md5.ComputeHash(b));
            }
        }
    }
}
