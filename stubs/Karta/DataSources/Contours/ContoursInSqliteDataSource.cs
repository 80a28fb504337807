// Stand-in for the missing Karta map engine: contours stored in an SQLite file.
using System;
using Brejc.Common.FileSystem;
using Brejc.Geometry;
using Brejc.Geometry.Contours;

namespace Karta.DataSources.Contours
{
    public class ContoursInSqliteDataSource
    {
        private readonly string fileName;
        private readonly IFileSystem fileSystem;

        public ContoursInSqliteDataSource(string fileName, IFileSystem fileSystem)
        {
            this.fileName = fileName;
            this.fileSystem = fileSystem;
        }

        public IContoursSet FetchContours(int contourInterval, BoundingBox bounds)
        {
            throw new NotImplementedException();
        }
    }
}
