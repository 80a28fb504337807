/*
 * A background task that downloads one URL into the temporary file storage, then hands the URL and
 * the local path to an optional callback. The local name is the last segment of the URL's path,
 * and the storage's GetTemporaryFilePath places the file. The web client is leased from its
 * factory only for the duration of the download.
 */
using System;
using System.IO;
using Brejc.Common.FileSystem;
using Brejc.Common.Misc;
using Brejc.Common.Tasks;
using Brejc.Common.Web;
using log4net;

namespace Maperitive.Processing.Tasks
{
    public class DownloadFileTask : TaskBase, IDownloadFileTask
    {
        private readonly ITemporaryFileStorage temporaryFileStorage;
        private readonly IWebClientFactory webClientFactory;
        /// <summary>
        /// Defaults to ten minutes and is passed unchanged to IWebClient.DownloadFile.
        /// </summary>
        private TimeSpan downloadTimeout = TimeSpan.FromMinutes(10);

        public DownloadFileTask(IWebClientFactory webClientFactory, ITemporaryFileStorage temporaryFileStorage)
        {
            this.webClientFactory = webClientFactory;
            this.temporaryFileStorage = temporaryFileStorage;
        }

        public TimeSpan DownloadTimeout
        {
            get
            {
                return this.downloadTimeout;
            }
            set
            {
                this.downloadTimeout = value;
            }
        }

        public override TaskType TaskType
        {
            get
            {
                return TaskType.Background;
            }
        }

        public override string Title
        {
            get
            {
                return "Downloading File";
            }
        }

        public Uri Url { get; set; }
        public Action<Uri, string> DownloadSuccessfulAction { get; set; }


        public override bool RequiresUserInput()
        {
            return false;
        }

        /// <summary>
        /// Url must be set before execution. A null Url throws NullReferenceException on the first
        /// line.
        /// </summary>
        public override void ExecuteTask(ITaskExecutionContext context)
        {
            // LocalPath drops the query string. For example, a path of /a/b/tiles.zip followed by
            // a query ?x=1 gives the name tiles.zip.
            string fileName = Path.GetFileName(this.Url.LocalPath);
            string fullFileName = this.temporaryFileStorage.GetTemporaryFilePath(fileName);

            if (log.IsDebugEnabled)
            {
                log.DebugFormat("ExecuteTask (URL={0}, file={1})", this.Url, fullFileName);
            }

            context.Write("Downloading file '{0}' to local path '{1}'", this.Url, fullFileName);

            using (FactoryLease<IWebClient> webClientLease = new FactoryLease<IWebClient>(this.webClientFactory.CreateWebClient(), this.webClientFactory))
            {
                webClientLease.Obj.DownloadFile(this.Url, this.downloadTimeout, fullFileName);
            }

            // Runs only after DownloadFile has returned without throwing. It runs synchronously on
            // the download's thread, after the web client lease has been disposed.
            if (this.DownloadSuccessfulAction != null)
            {
                this.DownloadSuccessfulAction(this.Url, fullFileName);
            }
        }

        private readonly static ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
    }
}
