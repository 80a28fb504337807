using System.Collections.Generic;
using System.Drawing;
using Brejc.Geometry;
using Brejc.Geometry.Algorithms.Curves.CurveInterpolation;
using Brejc.Geometry.Algorithms.Polygons;
using Brejc.Geometry.Algorithms.Polylines.Offsetting;
using Brejc.Geometry.Algorithms.Polylines.Simplification;
using IronPython.Runtime;
using Karta;
using Maperitive;
using Microsoft.Scripting.Runtime;
using TreasureChest;
using CurveInterpolationParameters = Brejc.Geometry.Algorithms.Curves.CurveInterpolation.CurveInterpolationParameters;
using PolylineOffsettingSettings = Brejc.Geometry.Algorithms.Polylines.Offsetting.PolylineOffsettingSettings;
using CardinalSplineInterpolator = Brejc.Geometry.Algorithms.Curves.CurveInterpolation.CardinalSplineInterpolator;

namespace maperipy {
  /// <summary>
  /// Utility methods for geometry operations.
  /// </summary>
  [System.CodeDom.Compiler.GeneratedCodeAttribute("python", "1.0")]
  public class GeometryUtils {
    /// <summary>
    /// Radius of Earth, in meters.
    /// </summary>
    [MaperipyDocsIgnore]
    public const double earth_radius = 6371000.0;

    /// <summary>
    /// Circumference of Earth, in meters.
    /// </summary>
    public const double earth_circumference = 40030173.59204114;

    [MaperipyDocsIgnore]
    public void initialize(IMapRenderingContext mapRenderingContext) {
      var viewport = mapRenderingContext.Viewport;
      this.curveInterpolationParameters.ViewBounds = Bounds2.FromXYWH(viewport.X, viewport.Y, viewport.LogicalWidth, viewport.LogicalHeight);
    }

    static DouglasPeuckerLineSimplifier lineSimplifier = new DouglasPeuckerLineSimplifier();
    static IPolylineOffsettingAlgorithm polylineOffsettingAlgorithm = new GrassfirePolylineOffsettingAlgorithm();
    static PolylineOffsettingSettings settings = new PolylineOffsettingSettings {
      SimplificationTolerance = 0,
    };

    CurveInterpolationParameters curveInterpolationParameters = new CurveInterpolationParameters(0.89f, 4);
    static CardinalSplineInterpolator curveInterpolator = new CardinalSplineInterpolator();

    public static Geometry construct_polygon(IList<LinearRing> rings) {
      int count = rings.Count;
      bool[,] insides = new bool[count, count];
      HashSet<int> unusedIndexes = new HashSet<int>();
      for (int q = 0; q < count; q++) {
        unusedIndexes.Add(q);
        for (int t = 0; t < count; t++) {
          if (q != t) {
            insides[q, t] = is_inside_linear_ring(rings[q].coords[0], rings[t], true);
          }
        }
      }
      List<Polygon> polygons = new List<Polygon>();
      for (int i = 0; i < count; i++) {
        bool isOutside = false;
        for (int j = 0; j < count; j++) {
          if (insides[i, j]) {
            isOutside = true;
            break;
          }
        }
        if (!isOutside) {
          var p = new Polygon(rings[i]);
          for (int j = 0; j < count; j++) {
            if (insides[j, i]) {
              p.interiors.Add(rings[j]);
              unusedIndexes.Remove(j);
            }
          }
          polygons.Add(p);
          unusedIndexes.Remove(i);
        }
      }
      PythonHelper.Assert(polygons.Count > 0, "Invalid polygon geometry.");
      PythonHelper.Assert(unusedIndexes.Count == 0, "Invalid polygon geometry.");
      if (polygons.Count == 1) {
        return polygons[0];
      }
      return new MultiPolygon(polygons);
    }

    [MaperipyDocsIgnore]
    public IPointF2List interpolate_curve(IPointF2List points) {
      return curveInterpolator.InterpolateCurve(points, this.curveInterpolationParameters).Points;
    }

    public static bool is_inside_linear_ring(Point point, LinearRing ring, bool include_boundary) {
      var result = new PointInsidePolygonAlgorithm2().IsPointInsidePolygon(point.ToPointD2(), ring.coords.ToPointsD2());
      if (include_boundary) {
        return (result != PointInsidePolygonResult.Outside);
      }
      else {
        return (result == PointInsidePolygonResult.Inside);
      }
    }

    [MaperipyDocsIgnore]
    public IPointF2List offset_polyline(IPointF2List points, float offset) {
      return polylineOffsettingAlgorithm.OffsetPolyline(points, offset, settings);
    }

    [MaperipyDocsIgnore]
    public IPointF2List simplify_polyline(IPointF2List points, double distance_tolerance) {
      return lineSimplifier.SimplifyPolyline(points, distance_tolerance);
    }
  }
}
