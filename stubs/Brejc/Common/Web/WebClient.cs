// Stand-in for the missing Brejc.Common library: a web client with time-outs (System.Net) and its factory.
using System;
using System.IO;
using System.Net;
using System.Net.NetworkInformation;
using Brejc.Common.Misc;

namespace Brejc.Common.Web
{
    public interface IWebClient : IDisposable
    {
        /// <summary>Tells whether the machine has a working network connection (asks no server).</summary>
        bool IsInternetAccessAvailable(TimeSpan timeout);

        /// <summary>Requests the URL and hands the response stream to <paramref name="readAction"/>.</summary>
        void DownloadData(Uri url, TimeSpan timeout, Action<Stream> readAction);

        void DownloadFile(Uri url, TimeSpan timeout, string localFileName);
    }

    public interface IWebClientFactory : IFactory
    {
        IWebClient CreateWebClient();
    }

    public class WebClientWithTimeout : IWebClient
    {
        public bool IsInternetAccessAvailable(TimeSpan timeout)
        {
            return NetworkInterface.GetIsNetworkAvailable();
        }

        public void DownloadData(Uri url, TimeSpan timeout, Action<Stream> readAction)
        {
            WebRequest request = WebRequest.Create(url);
            request.Timeout = (int)timeout.TotalMilliseconds;
            var httpRequest = request as HttpWebRequest;
            if (httpRequest != null)
            {
                httpRequest.ReadWriteTimeout = request.Timeout;
                httpRequest.UserAgent = "Maperitive";
                httpRequest.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;
            }

            using (WebResponse response = request.GetResponse())
            using (Stream stream = response.GetResponseStream())
            {
                readAction(stream);
            }
        }

        public void DownloadFile(Uri url, TimeSpan timeout, string localFileName)
        {
            this.DownloadData(url, timeout, stream =>
            {
                using (FileStream file = File.Create(localFileName))
                {
                    stream.CopyTo(file);
                }
            });
        }

        public void Dispose()
        {
        }
    }
}
