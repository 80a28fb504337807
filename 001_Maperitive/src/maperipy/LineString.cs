using System.CodeDom.Compiler;
using System.Collections;
using System.Collections.Generic;
using IronPython.Runtime;
using IronPython.Runtime.Operations;

namespace maperipy {
  [GeneratedCodeAttribute("python", "1.0")]
  public class LineString : LinearGeometry, Geometry {
    // instance vars
    private BoundingBox bbox;
  
    private List<Point> _coords = new List<Point>();
    private Attributes _attr = new AttributesDictionary();
  
    public LineString() {
    }
  
    public LineString(Attributes attributes) {
      _attr = attributes;
    }
  
    public static LineString from_coords(IEnumerable<PythonTuple> coords) {
      LineString result = new LineString();
      foreach (PythonTuple coord in coords) {
        result._coords.Add(new Point(coord));
      }
      return result;
    }
  
    public LineString(IEnumerable<Point> coords) {
      _coords.AddRange(coords);
    }
  
    public LineString(IEnumerable<Point> coords, Attributes attributes) {
      _attr = attributes;
      _coords.AddRange(coords);
    }
  
    #region Properties

    public Attributes attr { get { return _attr; } }

    public BoundingBox bounding_box {
      get {
        if (bbox == null) {
          var bboxCalculator = new Brejc.Geometry.Bounds2();
          {
            foreach (Point coord in _coords) {
              bboxCalculator.ExtendToCover(coord.x, coord.y);
            }
          }
          bbox = new BoundingBox(0, bboxCalculator.MinX, bboxCalculator.MinY, bboxCalculator.MaxX, bboxCalculator.MaxY);
        }
        return bbox;
      }
    }

    public IList<Point> coords {
      get { bbox = null; return _coords; }
    }

    public string geom_type {
      get {
        return "LineString";
      }
    }

    public int srid {
      get { return 0; }
    }
    #endregion
  }
}
