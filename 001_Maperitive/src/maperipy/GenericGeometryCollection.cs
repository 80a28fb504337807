using System.Collections;
using System.Collections.Generic;
using IronPython.Runtime;
using Karta;
using Maperitive;
using Microsoft.Scripting.Runtime;
using TreasureChest;

namespace maperipy {
  /// <summary>
  /// Generic collection of geometries.
  /// </summary>
  [System.CodeDom.Compiler.GeneratedCodeAttribute("python", "1.0")]
  public class GenericGeometryCollection : GeometryCollection, Geometry, IEnumerable {
    Attributes _attr = new AttributesDictionary();
    List<Geometry> _geoms = new List<Geometry>();

    /// <summary>
    /// Gets attributes (feature attributes, label or style name attribute) associated with this geometry.
    /// </summary>
    public Attributes attr {
      get {
        return _attr;
      }
    }

    /// <summary>
    /// Gets bounding box of this geometry.
    /// Note: Every time a new bounding box instance is constructed, calculated from constituting elements.
    /// If its value is reused, all points are not recalculated every time.
    /// </summary>
    public BoundingBox bounding_box {
      get {
        BoundingBox result = new BoundingBox(0);
        foreach (Geometry geometry in geoms) {
          result.extend_with(geometry.bounding_box);
        }
        return result;
      }
    }

    /// <summary>
    /// Gets geometry type.
    /// </summary>
    public string geom_type {
      get { return "GeometryCollection"; }
    }

    /// <summary>
    /// Gets SRID.
    /// </summary>
    public int srid {
      get { return 0; }
    }

    /// <summary>
    /// Gets collection of geometries.
    /// </summary>
    public IEnumerable geoms {
      get {
        return this._geoms;
      }
    }

    /// <summary>
    /// Adds a geometry to the collection.
    /// </summary>
    public void add_geometry(Geometry geometry) {
      _geoms.Add(geometry);
    }

    /// <summary>
    /// Adds a geometry collection to the this collection.
    /// </summary>
    public void add_geometries(GeometryCollection geometries) {
      foreach (Geometry geometry in geometries) {
        add_geometry(geometry);
      }
    }

    public IEnumerator GetEnumerator() {
      return this._geoms.GetEnumerator();
    }

    protected List<Geometry> Geometries {
      get {
        return _geoms;
      }
    }
  }
}
