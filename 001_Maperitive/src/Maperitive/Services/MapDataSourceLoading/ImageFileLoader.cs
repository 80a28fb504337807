namespace Maperitive.Services.MapDataSourceLoading
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using Brejc.Common.FileSystem;
    using Brejc.Common.Tasks;
    using Brejc.Geometry;
    using Brejc.Rasters;
    using Karta;
    using Karta.DataSources;

    /// <summary>
    /// Loads image files as well as their georeference data.
    /// </summary>
    public class ImageFileLoader : IMapDataSourceFileLoader, IMapDataSourceFileTypeRegistration
    {
        private IBitmapRasterFileLoader bitmapLoader;
        private readonly IFileSystem fileSystem;
        private readonly IMapDataSourceFactory mapDataSourceFactory;
        private string[] fileExtensions;

        public ImageFileLoader(
            IBitmapRasterFileLoader bitmapLoader,
            IFileSystem fileSystem,
            IMapDataSourceFactory mapDataSourceFactory)
        {
            this.bitmapLoader = bitmapLoader;
            this.fileSystem = fileSystem;
            this.mapDataSourceFactory = mapDataSourceFactory;
            // Both the short and the long spellings, JPG/JPEG and TIF/TIFF, are listed. Entries
            // have no dot and are compared case-insensitively.
            this.fileExtensions = new string[]
            {
                "PNG",
                "JPG",
                "JPEG",
                "TIF",
                "TIFF",
                "BMP"
            };
        }

        #region IMapDataSourceFileTypeRegistration Members

        /// <summary>
        /// Gets the plural description of the file type (used in the Document Type combo box in standard Save/Open dialog boxes).
        /// </summary>
        /// <value>The file type description plural.</value>
        public string FileTypeDescriptionPlural
        {
            get { return "Bitmap files (*.png, *.jpg, *.jpeg, *.tif, *.tiff, *.bmp)"; }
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

        /// <remarks>Warning: this method must not throw exceptions - use cautiously!</remarks>
        public bool CanHandleFile(string fileName)
        {
            // The extension is checked first, so the file system is only queried for bitmap
            // extensions.
            string ext = Path.GetExtension(fileName);
            bool isSupportedExtension = false;
            foreach (string supportedExt in this.fileExtensions)
            {
                if (String.Compare(ext, "." + supportedExt, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    isSupportedExtension = true;
                    break;
                }
            }
            if (!isSupportedExtension)
            {
                return false;
            }

            // A bitmap is accepted only when a companion georeference file sits beside it. For
            // example, "map.png" needs "map.png.georef"; without it the file is rejected, even
            // with a supported extension.
            return this.fileSystem.DoesFileExist(fileName + ".georef");
        }

        public IMapDataSource Load(string fileName, ITaskExecutionContext taskExecutionContext)
        {
            // The reader's result is cast to IBitmapRaster, so any other raster type throws
            // InvalidCastException.
            IBitmapRaster originalImageRaster = (IBitmapRaster)this.bitmapLoader.ReadFromFile(fileName);
            return this.mapDataSourceFactory.CreateImageMapDataSource(originalImageRaster);
        }

        public IUpdateWatcher GetUpdateWatcher(IMapDataSource mapDataSource)
        {
            // We have no use for watching changes in image map data sources -- we don't do anything with them anyway
            return null;
        }

        #endregion
    }
}
