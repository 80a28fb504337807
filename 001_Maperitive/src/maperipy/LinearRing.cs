using System.Collections.Generic;

using System.Collections;

using System.CodeDom.Compiler;
using Microsoft.Scripting.Runtime;

namespace maperipy {
        [GeneratedCodeAttribute("python", "1.0")]
    public class LinearRing : LinearGeometry, Geometry {
        
        private List<Point> _coords = new List<Point>();
        
        private BoundingBox bbox;
        private Attributes _attr = new AttributesDictionary();
        
        #region Constructors
        
        public LinearRing(IEnumerable<Point> coords) {
            this._coords.AddRange(coords);
        }
        
        private LinearRing() {
        }
        #endregion
        #region Static methods
        
        public static LinearRing from_coords(IEnumerable<IronPython.Runtime.PythonTuple> coords) {
            LinearRing result = new LinearRing();
            foreach (IronPython.Runtime.PythonTuple coord in coords) {
                result._coords.Add(new Point(coord));
            }
            return result;
        }
        #endregion
        #region Properties
        
        public BoundingBox bounding_box {
            get {
                if ((bbox == null)) {
                    Brejc.Geometry.Bounds2 bounds = new Brejc.Geometry.Bounds2();
                    foreach (Point point in _coords) {
                        bounds.ExtendToCover(point.x, point.y);
                    }
                    bbox = new BoundingBox(0, bounds.MinX, bounds.MinY, bounds.MaxX, bounds.MaxY);
                }
                return bbox;
            }
        }
        
        public string geom_type {
            get {
                return "LinearRing";
            }
        }
        
        public int srid {
            get {
                return 0;
            }
        }
        
        public Attributes attr {
            get { return _attr; }
        }
        
        public IList<Point> coords {
            get { bbox = null; return _coords; }
        }
        
        public bool is_ccw {
            get {
                int indexOfMaxYminX = 0;
                double maxYminX = _coords[0].x;
                double currentMaxY = _coords[0].y;
                int coordCount = _coords.Count;
                if (_coords[0].x == _coords[coordCount - 1].x && _coords[0].y == _coords[coordCount - 1].y) {
                    coordCount--;
                }
                for (int i = 1; (i < coordCount); i += 1) {
                    if (!(_coords[i].y < currentMaxY)) {
                        if (!Brejc.Geometry.MathExt.AlmostEquals(_coords[i].y, currentMaxY) || (_coords[i].x < maxYminX)) {
                            indexOfMaxYminX = i;
                            maxYminX = _coords[i].x;
                            currentMaxY = _coords[i].y;
                        }
                    }
                }
                // polygon is CCW when isLeft instead of !isLeft
                Point p0 = _coords[((indexOfMaxYminX 
                            + (coordCount - 1)) 
                            % coordCount)];
                Point p1 = _coords[indexOfMaxYminX];
                Point p2 = _coords[((indexOfMaxYminX + 1) % coordCount)];
                return Brejc.Geometry.GeometryUtils.IsLeft(((float)(p0.x)), ((float)(p0.y)), ((float)(p1.x)), ((float)(p1.y)), ((float)(p2.x)), ((float)(p2.y)));
            }
        }
        #endregion
    }
}
