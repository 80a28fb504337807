/*
 * Loads OSM data from .pbf files into a new OSM file data source made by the factory. It also
 * supplies a watcher that reloads that source when the file on disk changes.
 */
namespace Maperitive.Services.MapDataSourceLoading
{
    using System;
    using Brejc.Common.Tasks;
    using Karta;
    using Karta.DataSources;
    using Maperitive.Services.Watchers;

    /// <summary>
    /// Loads .pbf files containing OpenStreetMap data.
    /// </summary>
    public class OsmPbfFileLoader : IMapDataSourceFileLoader
    {
        private readonly IMapDataSourceFactory mapDataSourceFactory;

        public OsmPbfFileLoader(IMapDataSourceFactory mapDataSourceFactory)
        {
            this.mapDataSourceFactory = mapDataSourceFactory;
        }

        public bool CanHandleFile(string fileName)
        {
            // The suffix test ignores case, so "area.PBF" is accepted too.
            return fileName.EndsWith(".pbf", StringComparison.OrdinalIgnoreCase);
        }

        public IMapDataSource Load(string fileName, ITaskExecutionContext taskExecutionContext)
        {
            OsmFileMapDataSource osmFileMapDataSource = this.mapDataSourceFactory.CreateOsmFileMapDataSource();
            osmFileMapDataSource.LoadPbfFile(fileName, taskExecutionContext);
            return osmFileMapDataSource;
        }

        public IUpdateWatcher GetUpdateWatcher(IMapDataSource mapDataSource)
        {
            // The cast expects a source created by Load; any other source type throws
            // InvalidCastException.
            return new OsmPbfFileUpdateWatcher((OsmFileMapDataSource)mapDataSource);
        }
    }
}
