// Stand-in for the missing Karta renderer: shapes, their placements and multipolygon paths.
using System.Collections.Generic;
using Brejc.Geometry;

namespace Karta.Painting
{
    public interface IShape
    {
    }

    public struct ShapePlacement
    {
        private readonly float x;
        private readonly float y;
        private readonly float angle;

        public ShapePlacement(float x, float y)
            : this(x, y, 0)
        {
        }

        public ShapePlacement(float x, float y, float angle)
        {
            this.x = x;
            this.y = y;
            this.angle = angle;
        }

        public float X
        {
            get { return this.x; }
        }

        public float Y
        {
            get { return this.y; }
        }

        public float Angle
        {
            get { return this.angle; }
        }
    }

    public class PaintingPath
    {
        private readonly List<IPointF2List> outerPolygons = new List<IPointF2List>();
        private readonly List<IPointF2List> innerPolygons = new List<IPointF2List>();

        public IList<IPointF2List> OuterPolygons
        {
            get { return this.outerPolygons; }
        }

        public IList<IPointF2List> InnerPolygons
        {
            get { return this.innerPolygons; }
        }

        public void AddOuterPolygon(IPointF2List polygon)
        {
            this.outerPolygons.Add(polygon);
        }

        public void AddInnerPolygon(IPointF2List polygon)
        {
            this.innerPolygons.Add(polygon);
        }
    }
}
