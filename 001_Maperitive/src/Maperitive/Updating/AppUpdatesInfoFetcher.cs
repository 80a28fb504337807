// Downloads and reads the release list from the update information address.
using System;
using System.IO;
using System.Xml.Serialization;
using Brejc.Common.Misc;
using Brejc.Common.Web;

namespace Maperitive.Updating
{
    public class AppUpdatesInfoFetcher : IAppUpdatesInfoFetcher
    {
        private readonly IWebClientFactory webClientFactory;
        /// <summary>
        /// This is the default source; the setter lets a caller point the fetcher elsewhere before
        /// FetchUpdateHistory runs.
        /// </summary>
        private Uri updatesInfoUrl = new Uri("http://127.0.0.1:8080/maperitive/releases.xml");

        public AppUpdatesInfoFetcher(IWebClientFactory webClientFactory)
        {
            this.webClientFactory = webClientFactory;
        }

        public Uri UpdatesInfoUrl
        {
            get { return this.updatesInfoUrl; }
            set { this.updatesInfoUrl = value; }
        }

        public AppReleasesData FetchUpdateHistory()
        {
            AppReleasesData data = null;
            // The lease is disposed when the using block ends, even if the download throws. The
            // callback stores the deserialized list in data; if DownloadData never invokes the
            // callback, the method returns null. Malformed XML makes XmlSerializer throw
            // InvalidOperationException.
            using (FactoryLease<IWebClient> lease = new FactoryLease<IWebClient>(this.webClientFactory.CreateWebClient(), this.webClientFactory))
            {
                lease.Obj.DownloadData(this.updatesInfoUrl, TimeSpan.FromSeconds(30), delegate(Stream stream)
                {
                    data = (AppReleasesData)new XmlSerializer(typeof(AppReleasesData)).Deserialize(stream);
                });
            }

            return data;
        }
    }
}
