// The common interfaces of the maperipy OSM wrappers: node, way and relation objects, and OSM data sets.
using Brejc.OsmLibrary;

namespace maperipy.osm
{
    /// <summary>
    /// Implemented by the node, way and relation wrappers.
    /// </summary>
    public interface OsmObject
    {
        OsmObjectBase NativeObj { get; }
    }

    public interface OsmDataSource
    {
        IInMemoryOsmDataSource OsmDB { get; }
    }
}
