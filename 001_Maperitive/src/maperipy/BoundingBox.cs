using System;
using System.Linq;


using System.Globalization;
using System.CodeDom.Compiler;
using Microsoft.Scripting.Runtime;

namespace maperipy {
        [GeneratedCodeAttribute("python", "1.0")]
    // 
    // Class BoundingBox.
    //  A rectangle in map coordinates.
    // 
    public class BoundingBox : Geometry {
        public static BoundingBox empty;
        
        private double minX = double.MaxValue;
        private double maxX = double.MinValue;
        private double minY = double.MaxValue;
        private double maxY = double.MinValue;
        private readonly int _srid;
        
        #region Constructors
        
        public BoundingBox(int srid) {
            this._srid = srid;
        }
        
        public BoundingBox(int srid, double min_x, double min_y, double max_x, double max_y) {
            this._srid = srid;
            this.minX = min_x;
            this.maxX = max_x;
            this.minY = min_y;
            this.maxY = max_y;
        }
        #endregion
        #region Properties
        
        public int srid {
            get { return _srid; }
        }
        
        public Attributes attr {
            get {
                return NullAttributes.Empty;
            }
        }
        
        public BoundingBox bounding_box {
            get {
                return this;
            }
        }
        
        public string geom_type {
            get {
                return "BoundingBox";
            }
        }
        
        public double min_x {
            get {
                return this.minX;
            }
        }
        
        public double max_x {
            get {
                return this.maxX;
            }
        }
        
        public double min_y {
            get {
                return this.minY;
            }
        }
        
        public double max_y {
            get {
                return this.maxY;
            }
        }
        
        public double delta_x {
            get {
                return Math.Abs((this.maxX - this.minX));
            }
        }
        
        public double delta_y {
            get {
                return Math.Abs((this.maxY - this.minY));
            }
        }
        
        public Polygon polygon {
            get {
                return new Polygon(new LinearRing(new Point[] {
                        new Point(this.minX, this.minY),
                        new Point(this.maxX, this.minY),
                        new Point(this.maxX, this.maxY),
                        new Point(this.minX, this.maxY),
                        new Point(this.minX, this.minY)}));
            }
        }
        #endregion
        #region Methods
        
        public void extend_with(BoundingBox bounds) {
            this.minX = Math.Min(this.minX, bounds.minX);
            this.minY = Math.Min(this.minY, bounds.minY);
            this.maxX = Math.Max(this.maxX, bounds.maxX);
            this.maxY = Math.Max(this.maxY, bounds.maxY);
        }
        public void extend_with(Point point) {
            this.minX = Math.Min(this.minX, point.x);
            this.minY = Math.Min(this.minY, point.y);
            this.maxX = Math.Max(this.maxX, point.x);
            this.maxY = Math.Max(this.maxY, point.y);
        }
        public override string ToString() {
            return String.Format(CultureInfo.InvariantCulture, "{0},{1},{2},{3}", this.minX, this.minY, this.maxX, this.maxY);
        }
        public Brejc.Geometry.BoundingBox ToNativeBBox() {
            return new Brejc.Geometry.BoundingBox(_srid, new Brejc.Geometry.Bounds2(minX, minY, maxX, maxY));
        }
        #endregion
        #region Internal Methods
        
        internal BoundingBox(Brejc.Geometry.BoundingBox b)  {
            this._srid = b.Srid;
            this.minX = b.Bounds.MinX;
            this.minY = b.Bounds.MinY;
            this.maxX = b.Bounds.MaxX;
            this.maxY = b.Bounds.MaxY;
        }
        
        internal BoundingBox(int srid, Brejc.Geometry.Bounds2 bounds) {
            this._srid = srid;
            this.minX = bounds.MinX;
            this.minY = bounds.MinY;
            this.maxX = bounds.MaxX;
            this.maxY = bounds.MaxY;
        }
        #endregion
    }
}
