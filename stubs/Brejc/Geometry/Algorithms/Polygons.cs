// Stand-in for the missing Brejc.Geometry library: the point-in-polygon test.
using System.Collections.Generic;

namespace Brejc.Geometry.Algorithms.Polygons
{
    public enum PointInsidePolygonResult
    {
        Outside,
        Inside,
        OnBoundary,
    }

    // Crossing-number test with an explicit check for points lying on an edge.
    public class PointInsidePolygonAlgorithm2
    {
        public PointInsidePolygonResult IsPointInsidePolygon(IPointD2 point, IList<IPointD2> polygon)
        {
            bool inside = false;
            int count = polygon.Count;
            for (int i = 0, j = count - 1; i < count; j = i++)
            {
                IPointD2 a = polygon[i];
                IPointD2 b = polygon[j];
                double cross = (b.X - a.X) * (point.Y - a.Y) - (point.X - a.X) * (b.Y - a.Y);
                if (MathExt.AlmostEquals(cross, 0)
                    && point.X >= System.Math.Min(a.X, b.X) && point.X <= System.Math.Max(a.X, b.X)
                    && point.Y >= System.Math.Min(a.Y, b.Y) && point.Y <= System.Math.Max(a.Y, b.Y))
                    return PointInsidePolygonResult.OnBoundary;

                if ((a.Y > point.Y) != (b.Y > point.Y)
                    && point.X < (b.X - a.X) * (point.Y - a.Y) / (b.Y - a.Y) + a.X)
                    inside = !inside;
            }

            return inside ? PointInsidePolygonResult.Inside : PointInsidePolygonResult.Outside;
        }
    }
}
