// Stand-in for the missing Karta map engine: the disk cache of downloaded web map tiles (cleared by clear-cache).
using System;
using System.Globalization;
using System.IO;

namespace Karta.DataSources.WebMaps
{
    public interface IWebMapTilesDiskCache
    {
        bool HasTile(string providerName, int zoom, int tileX, int tileY);

        byte[] LoadTile(string providerName, int zoom, int tileX, int tileY);

        void SaveTile(string providerName, int zoom, int tileX, int tileY, byte[] data);

        void ClearWholeCache();
    }

    public class WebMapTilesDiskCache : IWebMapTilesDiskCache
    {
        private readonly string cacheDirectory;

        public WebMapTilesDiskCache()
        {
            this.cacheDirectory = Path.Combine(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Cache"), "Tiles");
        }

        private string GetTileFileName(string providerName, int zoom, int tileX, int tileY)
        {
            return Path.Combine(
                Path.Combine(Path.Combine(Path.Combine(this.cacheDirectory, providerName), zoom.ToString(CultureInfo.InvariantCulture)), tileX.ToString(CultureInfo.InvariantCulture)),
                tileY.ToString(CultureInfo.InvariantCulture) + ".tile");
        }

        public bool HasTile(string providerName, int zoom, int tileX, int tileY)
        {
            return File.Exists(this.GetTileFileName(providerName, zoom, tileX, tileY));
        }

        public byte[] LoadTile(string providerName, int zoom, int tileX, int tileY)
        {
            string fileName = this.GetTileFileName(providerName, zoom, tileX, tileY);
            return File.Exists(fileName) ? File.ReadAllBytes(fileName) : null;
        }

        public void SaveTile(string providerName, int zoom, int tileX, int tileY, byte[] data)
        {
            string fileName = this.GetTileFileName(providerName, zoom, tileX, tileY);
            Directory.CreateDirectory(Path.GetDirectoryName(fileName));
            File.WriteAllBytes(fileName, data);
        }

        public void ClearWholeCache()
        {
            if (Directory.Exists(this.cacheDirectory))
            {
                Directory.Delete(this.cacheDirectory, true);
            }
        }
    }
}
