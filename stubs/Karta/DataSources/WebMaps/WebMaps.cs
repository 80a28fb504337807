// Stand-in for the missing Karta map engine: web map providers, the web map layer and its tiles (fetched over HTTP, kept in the disk cache).
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Net;
using Brejc.Cartography.AutoLabelPlacement;
using Brejc.Common.Misc;
using Brejc.Common.Props;
using Brejc.Common.Tasks;
using Brejc.Geometry;
using Brejc.MapProjections;
using Brejc.Rasters;
using Karta.DataSources.WebMaps.Providers;

namespace Karta.DataSources.WebMaps
{
    public interface IWebMapProvider
    {
        string WebMapProviderName { get; }

        int MaxZoom { get; }

        /// <summary>
        /// The tile image, from the disk cache or downloaded (and then cached); null when it cannot be had.
        /// </summary>
        byte[] FetchTile(int zoom, int tileX, int tileY);
    }

    public interface IWebMapProviderFactory
    {
        IEnumerable<string> ListMapProviders();

        bool HasMapProvider(string providerId);

        IWebMapProvider CreateWebMapProvider(string providerId);

        void DestroyWebMapProvider(IWebMapProvider provider);
    }

    public interface IWebMapTilesManagerFactory : IFactory
    {
        WebMapTilesManager CreateWebMapTilesManager(IWebMapProvider webMapProvider);
    }

    /// <summary>
    /// The providers the web maps know; each takes its tiles from "webmaps.tiles-url" with {provider}, {z}, {x}, {y}.
    /// </summary>
    public class WebMapProviderFactory : IWebMapProviderFactory
    {
        public const string TilesUrlSetting = "webmaps.tiles-url";

        private static readonly string[] ProviderIds = { "mapnik", "cyclosm", "opentopomap", "hikebike", "transport" };

        private readonly IUserSettings userSettings;
        private readonly IWebMapTilesDiskCache diskCache;

        public WebMapProviderFactory(IUserSettings userSettings, IWebMapTilesDiskCache diskCache)
        {
            this.userSettings = userSettings;
            this.diskCache = diskCache;
        }

        public IEnumerable<string> ListMapProviders()
        {
            return ProviderIds;
        }

        public bool HasMapProvider(string providerId)
        {
            return Array.IndexOf(ProviderIds, providerId) >= 0;
        }

        public IWebMapProvider CreateWebMapProvider(string providerId)
        {
            string url = this.userSettings.Get<string>(TilesUrlSetting).Replace("{provider}", providerId);
            return new CustomOsmWebMapProvider(providerId, new[] { url }, this.userSettings, this.diskCache, string.Empty);
        }

        public void DestroyWebMapProvider(IWebMapProvider provider)
        {
        }
    }

    /// <summary>
    /// Finds the tiles that cover the view and hands out their bitmaps.
    /// </summary>
    public class WebMapTilesManager
    {
        private const double OriginShift = 20037508.342789244;

        private readonly IWebMapProvider webMapProvider;
        private readonly Dictionary<string, WebMapTile> memoryCache = new Dictionary<string, WebMapTile>();

        public WebMapTilesManager(IWebMapProvider webMapProvider)
        {
            this.webMapProvider = webMapProvider;
        }

        public IList<WebMapTile> FetchTilesForView(IMapProjectionSystem projection, double zoom)
        {
            int z = Math.Max(0, Math.Min(this.webMapProvider.MaxZoom, (int)Math.Round(zoom)));
            var viewport = projection.Viewport;
            Bounds2 viewBounds = new Bounds2();
            foreach (PointF2 corner in new[]
            {
                new PointF2(viewport.X, viewport.Y), new PointF2(viewport.X + viewport.LogicalWidth, viewport.Y + viewport.LogicalHeight),
            })
            {
                PointD2 lonLat = projection.Unproject(corner);
                viewBounds.ExtendToCover(lonLat.X, lonLat.Y);
            }

            List<WebMapTile> tiles = new List<WebMapTile>();
            int count = 1 << z;
            double size = 2 * OriginShift / count;
            Bounds2 mercatorBounds = ToMercator(viewBounds);
            int minX = Clamp((int)Math.Floor((mercatorBounds.MinX + OriginShift) / size), count);
            int maxX = Clamp((int)Math.Floor((mercatorBounds.MaxX + OriginShift) / size), count);
            int minY = Clamp((int)Math.Floor((OriginShift - mercatorBounds.MaxY) / size), count);
            int maxY = Clamp((int)Math.Floor((OriginShift - mercatorBounds.MinY) / size), count);
            if ((maxX - minX + 1) * (maxY - minY + 1) > 400)
            {
                return tiles;
            }

            for (int x = minX; x <= maxX; x++)
            {
                for (int y = minY; y <= maxY; y++)
                {
                    WebMapTile tile = this.FetchTile(z, x, y, size);
                    if (tile != null)
                    {
                        tiles.Add(tile);
                    }
                }
            }

            return tiles;
        }

        private WebMapTile FetchTile(int z, int x, int y, double size)
        {
            string key = string.Format(CultureInfo.InvariantCulture, "{0}/{1}/{2}", z, x, y);
            lock (this.memoryCache)
            {
                WebMapTile tile;
                if (this.memoryCache.TryGetValue(key, out tile))
                {
                    return tile;
                }

                byte[] data = this.webMapProvider.FetchTile(z, x, y);
                if (data != null)
                {
                    try
                    {
                        Bitmap bitmap = new Bitmap(new MemoryStream(data));
                        BitmapGeorefData georef = new BitmapGeorefData
                        {
                            Srid = 3857,
                            Origin = new PointD2((x * size) - OriginShift, OriginShift - (y * size)),
                            CellWidth = size / bitmap.Width,
                            CellHeight = -size / bitmap.Height,
                        };
                        tile = new WebMapTile(bitmap, georef, z, x, y);
                    }
                    catch (ArgumentException)
                    {
                        tile = null;
                    }
                }

                this.memoryCache[key] = tile;
                return tile;
            }
        }

        private static int Clamp(int value, int count)
        {
            return Math.Max(0, Math.Min(count - 1, value));
        }

        private static Bounds2 ToMercator(Bounds2 lonLat)
        {
            Bounds2 bounds = new Bounds2();
            foreach (var p in new[] { new PointD2(lonLat.MinX, lonLat.MinY), new PointD2(lonLat.MaxX, lonLat.MaxY) })
            {
                double lat = Math.Max(-85.05112878, Math.Min(85.05112878, p.Y));
                double mx = p.X * OriginShift / 180;
                double my = Math.Log(Math.Tan((90 + lat) * Math.PI / 360)) * OriginShift / Math.PI;
                bounds.ExtendToCover(mx, my);
            }

            return bounds;
        }
    }

    public class WebMapLayer : MapDataLayerBase
    {
        private readonly IWebMapProvider webMapProvider;
        private readonly IWebMapTilesManagerFactory webMapTilesManagerFactory;
        private readonly WebMapTilesManager tilesManager;

        public WebMapLayer(IWebMapProvider webMapProvider, IWebMapTilesManagerFactory webMapTilesManagerFactory)
        {
            this.webMapProvider = webMapProvider;
            this.webMapTilesManagerFactory = webMapTilesManagerFactory;
            this.tilesManager = webMapTilesManagerFactory.CreateWebMapTilesManager(webMapProvider);
            this.DrawInBackground = true;
            this.Opacity = 1;
        }

        public bool DrawInBackground { get; set; }

        public double Opacity { get; set; }

        public override BoundingBox BoundingBox
        {
            get { return new BoundingBox(4326, new Bounds2(-180, -85, 180, 85)); }
        }

        public override string Description
        {
            get { return "web map"; }
        }

        public override bool IsSystem
        {
            get { return false; }
        }

        public override bool IsReloadable
        {
            get { return false; }
        }

        public override bool UsesWeb
        {
            get { return true; }
        }

        public override void Reload(ITaskExecutionContext taskExecutionContext)
        {
            throw new NotSupportedException();
        }

        public override void RegisterPaintingSlots(IMapPaintingSlotsRegistry mapPaintingSlotsRegistry)
        {
            mapPaintingSlotsRegistry.RegisterSlot("web map", new WebMapPaintableElement(this.tilesManager, this.Opacity, this.LayerId), this.DrawInBackground ? -1000 : 200, 0, false, this.LayerId);
        }

        public override IMapDataLayer CloneLayer()
        {
            WebMapLayer clone = new WebMapLayer(this.webMapProvider, this.webMapTilesManagerFactory);
            clone.LayerId = this.LayerId;
            clone.DrawInBackground = this.DrawInBackground;
            clone.Opacity = this.Opacity;
            clone.IsVisible = this.IsVisible;
            return clone;
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "web map '{0}'", this.webMapProvider.WebMapProviderName);
        }

        private class WebMapPaintableElement : IPaintableMapElement
        {
            private readonly WebMapTilesManager tilesManager;
            private readonly double opacity;
            private readonly int ownerLayerId;

            public WebMapPaintableElement(WebMapTilesManager tilesManager, double opacity, int ownerLayerId)
            {
                this.tilesManager = tilesManager;
                this.opacity = opacity;
                this.ownerLayerId = ownerLayerId;
            }

            public int OwnerLayerId
            {
                get { return this.ownerLayerId; }
            }

            public void Paint(IMapRenderingContext context)
            {
                foreach (WebMapTile tile in this.tilesManager.FetchTilesForView(context.MapProjection, context.CurrentZoom))
                {
                    new BitmapPaintableElement(tile, this.opacity, this.ownerLayerId).Paint(context);
                }
            }

            public void CollectLabels(LabelPlacementProblem labels, IMapRenderingContext context)
            {
            }

            public void PaintLabels(LabelPlacementSolution labels, IMapRenderingContext context)
            {
            }

            public IPaintableMapElement CloneElementForRendering()
            {
                return this;
            }
        }
    }

    public class WebMapTile : BitmapRaster
    {
        public WebMapTile(Bitmap bitmap, BitmapGeorefData georef, int zoomLevel, int tileX, int tileY)
            : base(bitmap, georef, null)
        {
            this.ZoomLevel = zoomLevel;
            this.TileX = tileX;
            this.TileY = tileY;
        }

        public WebMapTile(int zoomLevel, int tileX, int tileY, IBitmapRaster raster)
            : base(raster.Bitmap, new BitmapGeorefData { Srid = raster.Srid, Origin = raster.Origin, CellWidth = raster.CellWidth, CellHeight = raster.CellHeight }, raster.FileName)
        {
            this.ZoomLevel = zoomLevel;
            this.TileX = tileX;
            this.TileY = tileY;
        }

        public int ZoomLevel { get; private set; }

        public int TileX { get; private set; }

        public int TileY { get; private set; }
    }
}
