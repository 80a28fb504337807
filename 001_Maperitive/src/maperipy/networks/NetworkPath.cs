// A path (e.g. an OSM way) that a maperipy network is built from.
using IronPython.Runtime;

namespace maperipy.networks
{
    public interface NetworkPath
    {
        /// <summary>
        /// Node IDs; those the node factory returns null for are skipped.
        /// </summary>
        PythonList nodes { get; }

        int layer { get; }

        Attributes attr { get; }
    }
}
