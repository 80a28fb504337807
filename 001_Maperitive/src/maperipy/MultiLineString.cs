using System.CodeDom.Compiler;
using System.Collections;
using System.Collections.Generic;
using IronPython.Runtime;
using IronPython.Runtime.Operations;

namespace maperipy {
  [GeneratedCodeAttribute("python", "1.0")]
  public class MultiLineString : GeometryCollection, Geometry, IEnumerable {
    // instance vars
    private BoundingBox bbox;
  
  
    private Attributes _attr = new AttributesDictionary();
    private List<LineString> _geoms = new List<LineString>();
  
    public MultiLineString() {
    }
  
    public MultiLineString(IEnumerable<LineString> lineStrings) {
      _geoms.AddRange(lineStrings);
    }
  
    public MultiLineString(Attributes attributes) {
      _attr = attributes;
    }
  
    public MultiLineString(Attributes attributes, IEnumerable<LineString> lineStrings) {
      _attr = attributes;
      _geoms.AddRange(lineStrings);
    }
  
    #region Properties

    public Attributes attr { get { return _attr; } }

    public BoundingBox bounding_box {
      get {
        if (bbox == null) {
          bbox = new BoundingBox(0);
          foreach (Geometry geom in geoms) {
            bbox.extend_with(geom.bounding_box);
          }
        }
        return bbox;
      }
    }

    public string geom_type {
      get {
        return "MultiLineString";
      }
    }

    public int srid {
      get { return 0; }
    }
    #endregion

    public IEnumerable geoms {
      get { return _geoms; }
    }

    public IEnumerator GetEnumerator() {
      return _geoms.GetEnumerator();
    }
  
    public MultiLineString add_line_string(LineString line_string) {
      _geoms.Add(line_string);
      bbox = null;
      return this;
    }
  }
}
