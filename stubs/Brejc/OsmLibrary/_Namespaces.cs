// Stand-in for the missing Brejc.OsmLibrary library: namespaces that hold no type of their own (named by maperipy usings).
namespace Brejc.OsmLibrary.Rendering { }
namespace Brejc.OsmLibrary.Rendering.Icons { }
