namespace Maperitive.Services.MapDataSourceLoading
{
    using System;
    using System.Collections.Generic;
    using Brejc.Common.Tasks;
    using Brejc.GpsLibrary.Gpx;
    using Karta;
    using Karta.DataSources;

    /// <summary>
    /// Loads GPX files.
    /// </summary>
    public class GpxFileLoader : IMapDataSourceFileLoader, IMapDataSourceFileTypeRegistration
    {
        private readonly IMapDataSourceFactory mapDataSourceFactory;
        private string[] fileExtensions;

        public GpxFileLoader(IMapDataSourceFactory mapDataSourceFactory)
        {
            this.mapDataSourceFactory = mapDataSourceFactory;
            // Stored upper-case and without the dot, while the filter text shows the extension
            // lower-case.
            this.fileExtensions = new string[]
            {
                "GPX"
            };
        }

        #region IMapDataSourceFileTypeRegistration Members

        /// <summary>
        /// Gets the plural description of the file type (used in the Document Type combo box in standard Save/Open dialog boxes).
        /// </summary>
        /// <value>The file type description plural.</value>
        public string FileTypeDescriptionPlural
        {
            get { return "GPX files (*.gpx)"; }
        }

        /// <summary>
        /// Gets the file type extensions handled by this loader.
        /// </summary>
        /// <value>The file type extensions.</value>
        public IList<string> FileTypeExtensions
        {
            get { return this.fileExtensions; }
        }

        #endregion

        #region IMapDataSourceFileLoader Members

        public bool CanHandleFile(string fileName)
        {
            // This check is fixed to ".gpx" and ignores fileExtensions, so changing that list does
            // not change which files are accepted. Lower-casing makes the match case-insensitive.
            return System.IO.Path.GetExtension(fileName).ToLowerInvariant() == ".gpx";
        }

        public IMapDataSource Load(string fileName, ITaskExecutionContext taskExecutionContext)
        {
            // GpxFile.Load reads the path itself; the task execution context is not used.
            var gpxFile = GpxFile.Load(fileName);
            return this.mapDataSourceFactory.CreateGpxDataSource(gpxFile);
        }

        public IUpdateWatcher GetUpdateWatcher(IMapDataSource mapDataSource)
        {
            // We don't need to watch GPX files.
            return null;
        }

        #endregion
    }
}
