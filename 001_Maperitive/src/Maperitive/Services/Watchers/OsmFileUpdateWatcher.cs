// Reloads an OSM file map source when its file changes (the watcher the older OsmFileLoader hands out).
using Karta.DataSources;

namespace Maperitive.Services.Watchers
{
    /// <summary>
    /// Adds nothing to OsmXmlFileUpdateWatcher, which it extends unchanged.
    /// </summary>
    public class OsmFileUpdateWatcher : OsmXmlFileUpdateWatcher
    {
        public OsmFileUpdateWatcher(OsmFileMapDataSource mapDataSource)
            : base(mapDataSource)
        {
        }
    }
}
