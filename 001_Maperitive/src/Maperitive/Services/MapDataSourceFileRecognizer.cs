using System.Collections.Generic;

namespace Maperitive.Services
{
    /// <summary>
    /// A class that examines the file to determine which <see cref="IMapDataSourceFileLoader" /> to use
    /// in order to load the map data source from a file.
    /// </summary>
    public class MapDataSourceFileRecognizer : IMapDataSourceFileRecognizer
    {
        private readonly List<IMapDataSourceFileLoader> registeredLoaders = new List<IMapDataSourceFileLoader>();

        /// <summary>
        /// Initializes a new instance of the <see cref="MapDataSourceFileRecognizer"/> class.
        /// </summary>
        /// <param name="loaders">The loaders.</param>
        public MapDataSourceFileRecognizer(IEnumerable<IMapDataSourceFileLoader> loaders)
        {
            // Registration order is kept; it decides which loader wins when several accept the
            // same file.
            this.registeredLoaders.AddRange(loaders);
        }

        /// <summary>
        /// Recognizes which loader should be used.
        /// </summary>
        /// <param name="fileName">Name of the file.</param>
        /// <returns>
        /// Appropriate map data source loader.
        /// </returns>
        public IMapDataSourceFileLoader RecognizeFile(string fileName)
        {
            // The first loader that accepts the file is returned.
            foreach (IMapDataSourceFileLoader loader in this.registeredLoaders)
            {
                if (loader.CanHandleFile(fileName))
                {
                    return loader;
                }
            }            
            // Null when no loader accepts the file; callers must handle that case.
            return null;
        }
    }
}
