// Stand-in for the missing Brejc.Geometry library: rectangular bounds, SRS-tagged bounding boxes and geometry bounds.
using System;
using System.Globalization;

namespace Brejc.Geometry
{
    public class Bounds2
    {
        public Bounds2()
        {
            this.MinX = double.MaxValue;
            this.MinY = double.MaxValue;
            this.MaxX = double.MinValue;
            this.MaxY = double.MinValue;
        }

        public Bounds2(double minX, double minY, double maxX, double maxY)
        {
            this.MinX = minX;
            this.MinY = minY;
            this.MaxX = maxX;
            this.MaxY = maxY;
        }

        public Bounds2(IPointD2 corner1, IPointD2 corner2)
            : this(corner1.X, corner1.Y, corner2.X, corner2.Y)
        {
            this.Normalize();
        }

        public double MinX { get; set; }

        public double MinY { get; set; }

        public double MaxX { get; set; }

        public double MaxY { get; set; }

        public double DeltaX
        {
            get { return this.MaxX - this.MinX; }
        }

        public double DeltaY
        {
            get { return this.MaxY - this.MinY; }
        }

        public PointD2 Center
        {
            get { return new PointD2((this.MinX + this.MaxX) / 2, (this.MinY + this.MaxY) / 2); }
        }

        public bool IsEmpty
        {
            get { return this.MinX > this.MaxX || this.MinY > this.MaxY; }
        }

        public static Bounds2 FromXYWH(double x, double y, double width, double height)
        {
            return new Bounds2(x, y, x + width, y + height);
        }

        public void ExtendToCover(double x, double y)
        {
            this.MinX = Math.Min(this.MinX, x);
            this.MinY = Math.Min(this.MinY, y);
            this.MaxX = Math.Max(this.MaxX, x);
            this.MaxY = Math.Max(this.MaxY, y);
        }

        public void ExtendWith(Bounds2 bounds)
        {
            if (bounds == null || bounds.IsEmpty)
                return;
            this.ExtendToCover(bounds.MinX, bounds.MinY);
            this.ExtendToCover(bounds.MaxX, bounds.MaxY);
        }

        public void InflateBy(double factor)
        {
            double halfWidth = this.DeltaX * factor / 2;
            double halfHeight = this.DeltaY * factor / 2;
            PointD2 center = this.Center;
            this.MinX = center.X - halfWidth;
            this.MaxX = center.X + halfWidth;
            this.MinY = center.Y - halfHeight;
            this.MaxY = center.Y + halfHeight;
        }

        public void Normalize()
        {
            if (this.MinX > this.MaxX)
            {
                double t = this.MinX;
                this.MinX = this.MaxX;
                this.MaxX = t;
            }

            if (this.MinY > this.MaxY)
            {
                double t = this.MinY;
                this.MinY = this.MaxY;
                this.MaxY = t;
            }
        }

        public bool Intersects(Bounds2 other)
        {
            return !(other.MinX > this.MaxX || other.MaxX < this.MinX || other.MinY > this.MaxY || other.MaxY < this.MinY);
        }

        public bool Contains(double x, double y)
        {
            return x >= this.MinX && x <= this.MaxX && y >= this.MinY && y <= this.MaxY;
        }

        public Bounds2 Clone()
        {
            return new Bounds2(this.MinX, this.MinY, this.MaxX, this.MaxY);
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "{0},{1},{2},{3}", this.MinX, this.MinY, this.MaxX, this.MaxY);
        }
    }

    public class BoundingBox
    {
        private readonly int srid;
        private readonly Bounds2 bounds;

        public BoundingBox(int srid)
        {
            this.srid = srid;
            this.bounds = new Bounds2();
        }

        public BoundingBox(int srid, Bounds2 bounds)
        {
            this.srid = srid;
            this.bounds = bounds;
        }

        public int Srid
        {
            get { return this.srid; }
        }

        public Bounds2 Bounds
        {
            get { return this.bounds; }
        }

        public bool IsSet
        {
            get { return !this.bounds.IsEmpty; }
        }

        public RectangularGeometryBounds ToRect()
        {
            return new RectangularGeometryBounds(this.srid, this.bounds);
        }

        public BoundingBox Union(BoundingBox other)
        {
            Bounds2 union = this.bounds.Clone();
            union.ExtendWith(other.Bounds);
            return new BoundingBox(this.srid, union);
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "{0} (SRID {1})", this.bounds, this.srid);
        }
    }

    public interface IGeometryBounds
    {
        int Srid { get; }

        BoundingBox BoundingRectangle { get; }

        string SerializeToString();
    }

    public class RectangularGeometryBounds : IGeometryBounds
    {
        private readonly int srid;
        private readonly Bounds2 bounds;

        public RectangularGeometryBounds(int srid, Bounds2 bounds)
        {
            this.srid = srid;
            this.bounds = bounds;
        }

        public int Srid
        {
            get { return this.srid; }
        }

        public Bounds2 Bounds
        {
            get { return this.bounds; }
        }

        public BoundingBox BoundingRectangle
        {
            get { return new BoundingBox(this.srid, this.bounds); }
        }

        public string SerializeToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "{0},{1},{2},{3}", this.bounds.MinX, this.bounds.MinY, this.bounds.MaxX, this.bounds.MaxY);
        }

        public override string ToString()
        {
            return this.SerializeToString();
        }
    }
}
