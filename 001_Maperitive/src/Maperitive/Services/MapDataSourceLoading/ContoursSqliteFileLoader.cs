namespace Maperitive.Services.MapDataSourceLoading
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using Brejc.Common.FileSystem;
    using Brejc.Common.Tasks;
    using Brejc.Geometry;
    using Brejc.Geometry.Contours;
    using Karta;
    using Karta.DataSources;
    using Karta.DataSources.Contours;
    using Karta.MapControlling;

    /// <summary>
    /// Loads contours files in the Sqlite format.
    /// </summary>
    public class ContoursSqliteFileLoader : IMapDataSourceFileLoader, IMapDataSourceFileTypeRegistration
    {
        private readonly IMap map;
        private readonly IFileSystem fileSystem;
        private readonly IMapDataSourceFactory mapDataSourceFactory;
        private string[] fileExtensions;

        public ContoursSqliteFileLoader(IMainMapContext mainMapContext, IFileSystem fileSystem, IMapDataSourceFactory mapDataSourceFactory)
        {
            // The main map is captured once, at construction. Its Srid sets the bounding box used
            // on every Load.
            this.map = mainMapContext.MainMap;
            this.fileSystem = fileSystem;
            this.mapDataSourceFactory = mapDataSourceFactory;
            // Extensions are kept without the leading dot. FileTypeExtensions exposes this array
            // as it is.
            this.fileExtensions = new string[]
            {
                "contours"
            };
        }

        #region IMapDataSourceFileTypeRegistration Members

        /// <summary>
        /// Gets the plural description of the file type (used in the Document Type combo box in standard Save/Open dialog boxes).
        /// </summary>
        /// <value>The file type description plural.</value>
        public string FileTypeDescriptionPlural
        {
            get { return "Contours (*.contours)"; }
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
            string ext = Path.GetExtension(fileName);
            foreach (string supportedExt in this.fileExtensions)
            {
                // Path.GetExtension includes the dot, hence "." + supportedExt. Case is ignored,
                // so "a.CONTOURS" matches.
                if (String.Compare(ext, "." + supportedExt, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    return true;
                }
            }
            return false;
        }

        public IMapDataSource Load(string fileName, ITaskExecutionContext taskExecutionContext)
        {
            ContoursInSqliteDataSource db = new ContoursInSqliteDataSource(fileName, this.fileSystem);
            // All contours are fetched here, at load time, and passed to the factory. The bounding
            // box carries the main map's SRID, not the file's.
            IContoursSet contoursSet = db.FetchContours(1, new BoundingBox(this.map.Srid));
            return this.mapDataSourceFactory.CreateContoursDataSource(fileName, contoursSet);
        }

        public IUpdateWatcher GetUpdateWatcher(IMapDataSource mapDataSource)
        {
            // No need to watch yet - files are static by design.
            return null;
        }

        #endregion
    }
}
