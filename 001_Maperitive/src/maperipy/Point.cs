using System;
using System.CodeDom.Compiler;

namespace maperipy
{
    using System.Diagnostics;
    using System.Globalization;
    using IronPython.Runtime;
    using Brejc.Geometry;
    [DebuggerDisplay("{_x},{_y}")]
    [GeneratedCode("python", @"1.0")]
    public class Point : Geometry, IEquatable<Point>
    {
        private double _x;
        private double _y;

        private Attributes _attr = new AttributesDictionary();

        public Point(double x, double y)
        {
            _x = x;
            _y = y;
        }

        [MaperipyDocsIgnore]
        public Point(IPointD2 point)
        {
            _x = point.X;
            _y = point.Y;
        }

        [System.CLSCompliant(false)]
        public Point(PythonTuple coords)
        {
            _x = Convert.ToDouble(coords[0]);
            _y = Convert.ToDouble(coords[1]);
        }


        public double x
        {
            get
            {
                return _x;
            }
        }


        public double y
        {
            get
            {
                return _y;
            }
        }


        public Attributes attr
        {
            get
            {
                return _attr;
            }
        }


        public BoundingBox bounding_box
        {
            get
            {
                Bounds2 bounds = new Bounds2();
                bounds.ExtendToCover(_x, _y);
                return new BoundingBox(0, bounds.MinX, bounds.MinY, bounds.MaxX, bounds.MaxY);
            }
        }

        public virtual string geom_type
        {


            get
            {
                return "Point";
            }
        }

        public virtual int srid
        {


            get
            {
                return 0;
			}
        }


        public Point offset(double dx, double dy)
        {
            return new Point(_x + dx, _y + dy);
        }


        public override bool Equals(object obj)
        {
            Point other = obj as Point;
            if (other == null)
            {
                return false;
            }

            return(this.x.Equals(other._x) && this.y.Equals(other._y));
        }

        public bool Equals(Point other)
        {
            if (other == null)
            {
                return false;
            }

            return (this.x.Equals(other._x) && this.y.Equals(other._y));
        }

        public override int GetHashCode()
        {
            return this.x.GetHashCode() ^ this.y.GetHashCode();
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture,  "({0},{1})", _x, _y);
        }

        public PointD2 ToPointD2()
        {
            return new PointD2(_x, _y);
        }
    }
}
