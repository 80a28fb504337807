// Stand-in for the missing Brejc geometry and cartography libraries: namespaces that hold no type of their own.
namespace Brejc.Geometry.Algorithms.Curves.CurveInterpolation.Tan { }
namespace Brejc.Cartography.AutoLabelPlacement.Dlm { }
namespace Brejc.Cartography.ColorPicking { }
namespace Brejc.Cartography.Parsing { }
namespace Brejc.Geospatial.Geometries { }
