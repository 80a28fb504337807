namespace Maperitive.Services.Watchers
{
    using System;
    using System.IO;
    using Karta.DataSources;
    using Brejc.Common.Tasks;
    using log4net;
    using System.Threading;

    /// <summary>
    /// Watches updates to the specified OSM file.
    /// Reloads the map data source when the file is updated.
    /// </summary>
    public class OsmPbfFileUpdateWatcher : FileUpdateWatcher
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(OsmPbfFileUpdateWatcher));

        #region Private fields

        private readonly OsmFileMapDataSource mapDataSource;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="OsmPbfFileUpdateWatcher"/> class.
        /// </summary>
        /// <param name="mapDataSource">OSM file-based map data source that will be reloaded when the real file changes.</param>
        public OsmPbfFileUpdateWatcher(OsmFileMapDataSource mapDataSource)
            : base(mapDataSource.FileName)
        {
            this.mapDataSource = mapDataSource;
        }

        #endregion

        #region FileUpdateWatcher members

        /// <summary>
        /// Handles the file changed event by reloading the data source.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.IO.FileSystemEventArgs"/> instance containing the event data.</param>
#if CODE_ANALYSIS
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
#endif
        protected override void OnFileChangedDo(object sender, FileSystemEventArgs e)
        {
            try
            {
                // Wait a while just in case the system didn't release the file yet.
                Thread.Sleep(500);

                // Reload the OSM file -- use null task context
                this.mapDataSource.Reload(new NullTaskExecutionContext());
            }
            catch (Exception ex)
            {
                OsmPbfFileUpdateWatcher.log.WarnFormat("Error loading OSM file '{0}': {1}", this.FileName, ex);
            }
        }
        #endregion
    }
}
