// Stand-in for the missing Karta map engine: web map providers that take tiles from a tile server URL pattern or from the disk cache only.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net;
using Brejc.Common.Props;

namespace Karta.DataSources.WebMaps.Providers
{
    /// <summary>
    /// Tiles only from the disk cache (what earlier runs downloaded).
    /// </summary>
    public class OfflineWebMapProvider : IWebMapProvider
    {
        private readonly IWebMapTilesDiskCache diskCache;

        public OfflineWebMapProvider(string providerName, IUserSettings userSettings, IWebMapTilesDiskCache diskCache)
        {
            this.WebMapProviderName = providerName;
            this.diskCache = diskCache;
        }

        public string WebMapProviderName { get; private set; }

        public int MaxZoom
        {
            get { return 19; }
        }

        public byte[] FetchTile(int zoom, int tileX, int tileY)
        {
            return this.diskCache.HasTile(this.WebMapProviderName, zoom, tileX, tileY)
                ? this.diskCache.LoadTile(this.WebMapProviderName, zoom, tileX, tileY)
                : null;
        }
    }

    /// <summary>
    /// Tiles from tile servers: each root URL with the tile pattern ({z}, {x}, {y}) appended, tried in turn.
    /// </summary>
    public class CustomOsmWebMapProvider : IWebMapProvider
    {
        private readonly string[] tilesRootUrls;
        private readonly IWebMapTilesDiskCache diskCache;
        private readonly string tilePattern;

        public CustomOsmWebMapProvider(string providerName, string[] tilesRootUrls, IUserSettings userSettings, IWebMapTilesDiskCache diskCache, string tilePattern)
        {
            this.WebMapProviderName = providerName;
            this.tilesRootUrls = tilesRootUrls;
            this.diskCache = diskCache;
            this.tilePattern = tilePattern;
        }

        public string WebMapProviderName { get; private set; }

        public int MaxZoom
        {
            get { return 19; }
        }

        public byte[] FetchTile(int zoom, int tileX, int tileY)
        {
            if (this.diskCache.HasTile(this.WebMapProviderName, zoom, tileX, tileY))
            {
                return this.diskCache.LoadTile(this.WebMapProviderName, zoom, tileX, tileY);
            }

            foreach (string rootUrl in this.tilesRootUrls)
            {
                string url = (rootUrl + this.tilePattern)
                    .Replace("{z}", zoom.ToString(CultureInfo.InvariantCulture))
                    .Replace("{x}", tileX.ToString(CultureInfo.InvariantCulture))
                    .Replace("{y}", tileY.ToString(CultureInfo.InvariantCulture));
                try
                {
                    using (WebClient client = new WebClient())
                    {
                        byte[] data = client.DownloadData(url);
                        this.diskCache.SaveTile(this.WebMapProviderName, zoom, tileX, tileY, data);
                        return data;
                    }
                }
                catch (WebException)
                {
                }
            }

            return null;
        }
    }
}
