// Stand-in for the missing Brejc.DemLibrary library: DEM sources made of SRTM .hgt tiles (1 or 3 arc-seconds,
// big-endian int16, north row first), read from a local folder.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using Brejc.Common.Misc;
using Brejc.Common.Tasks;
using Brejc.Geometry;
using Brejc.Rasters;
using Brejc.SpatialReferencing;

namespace Brejc.DemLibrary.Srtm
{
    public abstract class DemRasterSourceBase : IRasterSource
    {
        public const short VoidValue = -32768;

        private readonly ISrsTransformationService srsTransformationService;
        private readonly string sourceId;
        private readonly int arcSeconds;

        protected DemRasterSourceBase(ISrsTransformationService srsTransformationService, string sourceId, int arcSeconds, string dataDirectory)
        {
            this.srsTransformationService = srsTransformationService;
            this.sourceId = sourceId;
            this.arcSeconds = arcSeconds;
            this.DataDirectory = dataDirectory ?? Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Cache", "DEM", sourceId);
        }

        public string SourceId
        {
            get { return this.sourceId; }
        }

        /// <summary>
        /// Gets or sets the folder with the .hgt tiles.
        /// </summary>
        public string DataDirectory { get; set; }

        public static string TileName(int lat, int lon)
        {
            return string.Format(
                CultureInfo.InvariantCulture, "{0}{1:00}{2}{3:000}", lat >= 0 ? "N" : "S", Math.Abs(lat), lon >= 0 ? "E" : "W", Math.Abs(lon));
        }

        /// <summary>
        /// Fetches the DEM covering the bounds as a WGS84 raster (north row first, voids as NaN, cells of missing
        /// tiles - the sea - as 0); an empty raster when no tile covers the area.
        /// </summary>
        public IRaster FetchRaster(ITaskExecutionContext taskExecutionContext, BoundingBox bbox)
        {
            Bounds2 b = bbox.Srid == 4326 ? bbox.Bounds : this.srsTransformationService.TransformBbox(bbox, 4326).Bounds;
            int spd = 3600 / this.arcSeconds;
            int gx0 = (int)Math.Floor(b.MinX * spd) - 1;
            int gx1 = (int)Math.Ceiling(b.MaxX * spd) + 1;
            int gy0 = (int)Math.Floor(-b.MaxY * spd) - 1;
            int gy1 = (int)Math.Ceiling(-b.MinY * spd) + 1;
            Dictionary<string, short[]> tiles = new Dictionary<string, short[]>();
            GridRaster raster = new GridRaster(gx1 - gx0 + 1, gy1 - gy0 + 1)
            {
                Srid = 4326,
                Origin = new PointD2((double)gx0 / spd, -(double)gy0 / spd),
                CellWidth = 1.0 / spd,
                CellHeight = -1.0 / spd,
            };
            bool anyTile = false;
            for (int gy = gy0; gy <= gy1; gy++)
            {
                double lat = -(double)gy / spd;
                int tileLat = (int)Math.Ceiling(lat) - 1;
                int row = (int)Math.Round((tileLat + 1 - lat) * spd);
                for (int gx = gx0; gx <= gx1; gx++)
                {
                    double lon = (double)gx / spd;
                    int tileLon = (int)Math.Floor(lon);
                    int col = (int)Math.Round((lon - tileLon) * spd);
                    string name = TileName(tileLat, tileLon);
                    short[] tile;
                    if (!tiles.TryGetValue(name, out tile))
                    {
                        tile = this.LoadTile(name, spd);
                        tiles[name] = tile;
                        anyTile |= tile != null;
                    }

                    short value = tile == null ? (short)0 : tile[(row * (spd + 1)) + col];
                    raster.SetCellValue(gx - gx0, gy - gy0, value == VoidValue ? double.NaN : value);
                }
            }

            return anyTile ? (IRaster)raster : new GridRaster(0, 0) { Srid = 4326 };
        }

        private short[] LoadTile(string name, int spd)
        {
            string file = Path.Combine(this.DataDirectory, name + ".hgt");
            if (!File.Exists(file) && File.Exists(file + ".zip"))
            {
                ExtractZip(file + ".zip", file);
            }

            if (!File.Exists(file))
            {
                return null;
            }

            byte[] bytes = File.ReadAllBytes(file);
            int samples = (int)Math.Round(Math.Sqrt(bytes.Length / 2));
            if (samples != spd + 1)
            {
                throw new DemException(string.Format(CultureInfo.InvariantCulture, "The DEM tile '{0}' has {1} samples per row, expected {2}", file, samples, spd + 1));
            }

            short[] values = new short[samples * samples];
            for (int i = 0; i < values.Length; i++)
            {
                values[i] = (short)((bytes[2 * i] << 8) | bytes[(2 * i) + 1]);
            }

            return values;
        }

        private static void ExtractZip(string zipFile, string hgtFile)
        {
            using (ZipArchive archive = new ZipArchive(File.OpenRead(zipFile), ZipArchiveMode.Read))
            {
                ZipArchiveEntry entry = archive.Entries.First(e => e.Name.EndsWith(".hgt", StringComparison.OrdinalIgnoreCase));
                using (Stream input = entry.Open())
                using (Stream output = File.Create(hgtFile))
                {
                    input.CopyTo(output);
                }
            }
        }
    }

    public class CustomSrtmSource : DemRasterSourceBase
    {
        public CustomSrtmSource(ISrsTransformationService srsTransformationService, string sourceId, int arcSeconds, string dataDirectory)
            : base(srsTransformationService, sourceId ?? "Custom", arcSeconds, dataDirectory)
        {
        }
    }

    public interface ICustomSrtmSourceFactory : IFactory
    {
        CustomSrtmSource CreateCustomSrtm1Source(string sourceId, string dataDirectory);

        CustomSrtmSource CreateCustomSrtm3Source(string sourceId, string dataDirectory);
    }

    public class CustomSrtmSourceFactory : ICustomSrtmSourceFactory
    {
        private readonly ISrsTransformationService srsTransformationService;

        public CustomSrtmSourceFactory(ISrsTransformationService srsTransformationService)
        {
            this.srsTransformationService = srsTransformationService;
        }

        public CustomSrtmSource CreateCustomSrtm1Source(string sourceId, string dataDirectory)
        {
            return new CustomSrtmSource(this.srsTransformationService, sourceId, 1, dataDirectory);
        }

        public CustomSrtmSource CreateCustomSrtm3Source(string sourceId, string dataDirectory)
        {
            return new CustomSrtmSource(this.srsTransformationService, sourceId, 3, dataDirectory);
        }

        public void Destroy(object component)
        {
        }
    }

    public class NasaSrtm1Source : DemRasterSourceBase
    {
        public NasaSrtm1Source(ISrsTransformationService srsTransformationService)
            : base(srsTransformationService, "SRTM1", 1, null)
        {
        }
    }

    public class NasaSrtm3Source : DemRasterSourceBase
    {
        public NasaSrtm3Source(ISrsTransformationService srsTransformationService)
            : base(srsTransformationService, "SRTM3", 3, null)
        {
        }
    }
}
