using System.CodeDom.Compiler;
using System.Collections.Generic;
using Brejc.Geometry;

namespace maperipy {
  [GeneratedCodeAttribute("python", "1.0")]
  public class MapProjection {
    private Brejc.MapProjections.IMapProjection nativeProjection;
  
    #region Properties

    public Brejc.MapProjections.IMapProjection NativeProjection { get { return nativeProjection; } }
    #endregion

    [MaperipyDocsIgnore]
    public Brejc.Geometry.IPointF2List project(IList<Point> mapPoints) {
      Brejc.Geometry.IPointD2List nativePoints = ToNativePoints(mapPoints);
      return nativeProjection.Project(nativePoints);
    }
  
    [MaperipyDocsIgnore]
    public Brejc.Geometry.IPointF2List project_simplify(IList<Point> mapPoints, double tolerance) {
      Brejc.Geometry.IPointD2List nativePoints = ToNativePoints(mapPoints);
      return nativeProjection.Project(nativePoints, tolerance);
    }
  
    internal MapProjection(Brejc.MapProjections.IMapProjection nativeProjection) {
      this.nativeProjection = nativeProjection;
    }
  
    public bool is_visible(BoundingBox bounding_box) {
      return !(nativeProjection.IsHidden(bounding_box.ToNativeBBox().Bounds));
    }
  
    public bool is_visible(Geometry element) {
      return !(nativeProjection.IsHidden(element.bounding_box.ToNativeBBox().Bounds));
    }
  
    public ViewPoint project(Point mapPoint) {
      var nativePoint = mapPoint.ToPointD2();
      return new ViewPoint(nativeProjection.Project(nativePoint));
    }
  
    private static Brejc.Geometry.IPointD2List ToNativePoints(IList<Point> mapPoints) {
      var count = mapPoints.Count;
      var nativePoints = new PointD2Array(count);
      for (int i = 0; i < count; ++i) {
        Point mapPoint = mapPoints[i];
        nativePoints.SetPoint(i, mapPoint.x, mapPoint.y);
      }
      return nativePoints;
    }
  }
}
