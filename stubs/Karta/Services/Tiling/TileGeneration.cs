// Stand-in for the missing Karta renderer: tile generation settings and the tile generation task's interface.
using System;
using Brejc.Common.Tasks;
using Brejc.Geometry;
using Brejc.Rasters;
using Karta.DataSources.WebMaps;

namespace Karta.Services.Tiling
{
    public class TileGenerationSettings
    {
        public TileGenerationSettings()
        {
            this.TileStorageRootDirectory = "Tiles";
            this.SubpixelPrecision = 1;
            this.Resolution = 1;
            this.BitmapType = "PNG";
        }

        public string MapName { get; set; }

        public string MapDescription { get; set; }

        public string MapAttribution { get; set; }

        public int MinZoom { get; set; }

        public int MaxZoom { get; set; }

        public long? MinTileFileSize { get; set; }

        public Bounds2 RenderingBounds { get; set; }

        public string TileStorageRootDirectory { get; set; }

        public string MBTilesFileName { get; set; }

        public string BitmapType { get; set; }

        public bool IsOverlayer { get; set; }

        public bool UseFingerprinting { get; set; }

        public bool ExcludePartialTiles { get; set; }

        public int SubpixelPrecision { get; set; }

        public int Resolution { get; set; }

        public ColorDepth ColorDepth { get; set; }

        public string PolyFileName { get; set; }

        public Func<WebMapTile, bool> TileSaveFilter { get; set; }

        public Action<string> AfterTileSaveAction { get; set; }
    }

    public interface ITileGenerationTask : ITask
    {
        IMap SourceMap { get; set; }

        TileGenerationSettings Settings { get; set; }

        Func<int, int, int, int, int, bool> TileGenerationFilter { get; set; }
    }
}
