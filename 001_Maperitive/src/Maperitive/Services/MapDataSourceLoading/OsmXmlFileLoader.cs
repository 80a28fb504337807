/*
 * Loads OSM XML data, plain or bzip2-compressed, into a new OSM file data source from the factory.
 * It returns a watcher that reloads that source when the file changes.
 */
namespace Maperitive.Services.MapDataSourceLoading
{
    using System;
    using Brejc.Common.Tasks;
    using Karta;
    using Karta.DataSources;
    using Maperitive.Services.Watchers;

    /// <summary>
    /// Handles OSM XML files (.osm and .osm.bz2).
    /// </summary>
    public class OsmXmlFileLoader : IMapDataSourceFileLoader
    {
        private readonly IMapDataSourceFactory mapDataSourceFactory;

        public OsmXmlFileLoader(IMapDataSourceFactory mapDataSourceFactory)
        {
            this.mapDataSourceFactory = mapDataSourceFactory;
        }

        #region IMapDataSourceFileLoader Members

        public bool CanHandleFile(string fileName)
        {
            // Tests the suffix instead of using Path.GetExtension, which would return only ".bz2"
            // for "x.osm.bz2". Case is ignored.
            return
                fileName.EndsWith(".osm", StringComparison.OrdinalIgnoreCase)
                ||
                fileName.EndsWith(".osm.bz2", StringComparison.OrdinalIgnoreCase);
        }

        public IMapDataSource Load(string fileName, ITaskExecutionContext taskExecutionContext)
        {
            OsmFileMapDataSource osmFileMapDataSource = this.mapDataSourceFactory.CreateOsmFileMapDataSource();
            osmFileMapDataSource.LoadXmlFile(fileName, taskExecutionContext);
            return osmFileMapDataSource;
        }

        public IUpdateWatcher GetUpdateWatcher(IMapDataSource mapDataSource)
        {
            // The cast expects the data source returned by Load; another source type throws
            // InvalidCastException.
            return new OsmXmlFileUpdateWatcher((OsmFileMapDataSource)mapDataSource);
        }

        #endregion
    }
}
