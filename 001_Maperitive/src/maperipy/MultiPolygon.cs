using System;
using System.Collections;
using System.Collections.Generic;
using System.CodeDom.Compiler;

using Microsoft.Scripting;
using Microsoft.Scripting.Runtime;
using Brejc.Geometry;
using Brejc.MapProjections;
using Maperitive;

namespace maperipy
{
[GeneratedCode("python", "1.0")]
public class MultiPolygon : GeometryCollection, Geometry, IEnumerable
{
    #region Public properties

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
            if (bbox == null)
            {
                bbox = new BoundingBox(0);
                foreach (Geometry geom in geoms)
                {
                    bbox.extend_with(geom.bounding_box);
                }
            }
            return bbox;
        }
    }

    public string geom_type
    {
        get
        {
            return "MultiPolygon";
        }
    }

    public int srid
    {
        get
        {
            return 0;
        }
    }

    public IEnumerable geoms
    {
        get
        {
            return _geoms;
        }
    }

    #endregion

    #region Public methods

    public IEnumerator GetEnumerator()
    {
        return _geoms.GetEnumerator();
    }

    public MultiPolygon add_polygon(Polygon polygon)
    {
        this._geoms.Add(polygon);
        bbox = null;
        return this;
    }

    #endregion

    public MultiPolygon(IEnumerable<Polygon> polygons)
    {
        _geoms.AddRange(polygons);
    }

    public MultiPolygon()
    {
    }

    public MultiPolygon(Attributes attributes)
    {
        _attr = attributes;
    }

    public MultiPolygon(Attributes attributes, IEnumerable<Polygon> polygons)
    {
        _attr = attributes;
        _geoms.AddRange(polygons);
    }
    #region Internal members

    #region Type conversions

    #endregion

    private BoundingBox bbox;

    private Attributes _attr = new AttributesDictionary();

    private List<Polygon> _geoms = new System.Collections.Generic.List<Polygon>();

    #endregion
}

}
