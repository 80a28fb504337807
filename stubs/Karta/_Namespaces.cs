// Stand-in for the missing Karta map engine: namespaces that hold no type of their own.
namespace Karta.Cartography { }
namespace Karta.DefaultMapping { }
namespace Karta.Geometries { }
namespace Karta.OsmRenderer { }
namespace Karta.Presenters { }
namespace Karta.Rendering { }
namespace Karta.Scripting.Expressions { }
namespace Karta.Symbols { }
namespace Karta.Util { }
namespace Karta.VectorData { }
namespace Karta.Visualization { }
namespace Karta.Services.Logic { }
