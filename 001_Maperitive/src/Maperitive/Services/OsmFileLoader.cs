using System;
using Brejc.Common.Tasks;
using Karta;
using Karta.DataSources;
using Maperitive.Services.Watchers;

namespace Maperitive.Services
{
    /// <summary>
    /// An <see cref="IMapDataSourceFileLoader" /> implementation that loads
    /// an OSM file.
    /// </summary>
    public class OsmFileLoader : IMapDataSourceFileLoader
    {
        private readonly IMapDataSourceFactory mapDataSourceFactory;
        private readonly IRenderingRulesetsRegistry rulesetsRegistry;

        public OsmFileLoader(IMapDataSourceFactory mapDataSourceFactory, IRenderingRulesetsRegistry rulesetsRegistry)
        {
            this.mapDataSourceFactory = mapDataSourceFactory;
            this.rulesetsRegistry = rulesetsRegistry;
        }

        /// <summary>
        /// Determines whether this loader can load the specified file type.
        /// </summary>
        /// <param name="fileName">Name of the file.</param>
        /// <returns>
        /// 	<c>true</c> if the loader can load the file; otherwise, <c>false</c>.
        /// </returns>
        public bool CanHandleFile(string fileName)
        {
            // Matches on extension only and ignores case, so "Map.OSM" and "city.osm.bz2" are both
            // accepted without looking at content.
            return (fileName.EndsWith(".osm", StringComparison.OrdinalIgnoreCase) || fileName.EndsWith(".osm.bz2", StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Creates a map data source instance loaded with the specified file
        /// </summary>
        /// <param name="fileName">Name of the file.</param>
        /// <returns>
        /// An initialized and loaded instance of <see cref="IMapDataSource" />
        /// </returns>
        public IMapDataSource Load(string fileName, ITaskExecutionContext context)
        {
            OsmFileMapDataSource mapDataSource = this.mapDataSourceFactory.CreateOsmFileMapDataSource();
            mapDataSource.LoadXmlFile(fileName, context);
            return mapDataSource;
        }

        public IUpdateWatcher GetUpdateWatcher(IMapDataSource mapDataSource)
        {
            // The source must be an OsmFileMapDataSource, as Load creates; any other type throws
            // InvalidCastException.
            return new OsmFileUpdateWatcher((OsmFileMapDataSource)mapDataSource);
        }
    }
}
