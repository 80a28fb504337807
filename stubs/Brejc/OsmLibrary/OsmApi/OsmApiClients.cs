// Stand-in for the missing Brejc.OsmLibrary library: OSM download clients (the Overpass API request URL).
using System;
using System.Globalization;
using Brejc.Common.Misc;
using Brejc.Geometry;

namespace Brejc.OsmLibrary.OsmApi
{
    public interface IOsmReadOnlyClient
    {
        Uri ServiceUrl { get; set; }

        Bounds2 DownloadBounds { get; set; }

        Uri ConstructRequestUrl();
    }

    public interface IOverpassApiClient : IOsmReadOnlyClient
    {
        /// <summary>
        /// Gets or sets the Overpass QL query; "$b$" stands for the download bounds ("south,west,north,east").
        /// </summary>
        string Query { get; set; }
    }

    public interface IOsmReadOnlyClientFactory : IFactory
    {
        IOverpassApiClient CreateOverpassApiClient();
    }

    public class OsmReadOnlyClientFactory : IOsmReadOnlyClientFactory
    {
        public IOverpassApiClient CreateOverpassApiClient()
        {
            return new OverpassApiClient();
        }

        public void Destroy(object component)
        {
        }
    }

    public class OverpassApiClient : IOverpassApiClient
    {
        private string query = "(node($b$);<;>;);out meta;";

        public Uri ServiceUrl { get; set; }

        public Bounds2 DownloadBounds { get; set; }

        public string Query
        {
            get { return this.query; }
            set { this.query = value; }
        }

        public Uri ConstructRequestUrl()
        {
            string bbox = string.Format(
                CultureInfo.InvariantCulture,
                "{0},{1},{2},{3}",
                this.DownloadBounds.MinY,
                this.DownloadBounds.MinX,
                this.DownloadBounds.MaxY,
                this.DownloadBounds.MaxX);
            string url = this.ServiceUrl.ToString();
            string separator = url.Contains("?") ? "&" : "?";
            return new Uri(url + separator + "data=" + Uri.EscapeDataString(this.query.Replace("$b$", bbox)));
        }
    }
}
