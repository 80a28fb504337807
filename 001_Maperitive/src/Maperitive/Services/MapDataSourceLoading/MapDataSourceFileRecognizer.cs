namespace Maperitive.Services.MapDataSourceLoading
{
    using System.Collections.Generic;

    /// <summary>
    /// Helps to recognize a file type from the specified file name.
    /// </summary>
    public class MapDataSourceFileRecognizer : IMapDataSourceFileRecognizer
    {
        private readonly List<IMapDataSourceFileLoader> registeredLoaders = new List<IMapDataSourceFileLoader>();

        public MapDataSourceFileRecognizer(
            IEnumerable<IMapDataSourceFileLoader> loaders)
        {
            this.registeredLoaders.AddRange(loaders);
        }
        /// <summary>
        /// The first registered loader that accepts the name wins, so registration order settles
        /// overlaps. Returns null when no loader matches, and callers must check for it.
        /// </summary>
        public IMapDataSourceFileLoader RecognizeFile(string fileName)
        {
            // Iterate through file loaders to see which can handle this file.
            foreach (IMapDataSourceFileLoader loader in this.registeredLoaders)
            {
                if (loader.CanHandleFile(fileName))
                {
                    return loader;
                }
            }
            return null;
        }
    }
}
