using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Brejc.Geometry;
using IronPython.Runtime;
using Karta;
using Maperitive;
using Microsoft.Scripting.Runtime;
using TreasureChest;

namespace maperipy {
  [System.CodeDom.Compiler.GeneratedCodeAttribute("python", "1.0")]
  [MaperipyDocsIgnore]
  public static class GeometryExtensions {
    public static IList<IPointD2> ToPointsD2(this IList<Point> points) {
      return points.Select(point => point.ToPointD2()).Cast<IPointD2>().ToList();
    }

    public static IPointD2List ToPointsD2List(this IEnumerable<Point> points) {
      var pl = new PointD2List(0);
      foreach (var point in points) {
        pl.AddPoint(point.ToPointD2());
      }
      return pl;
    }
    
    public static IList<Point> ToPyPoints(this IPointD2List points) {
      var pyPoints = new List<Point>();
      points.ForEachPoint((x, y) => pyPoints.Add(new Point(x, y)));
      return pyPoints;
    }
  }
}
