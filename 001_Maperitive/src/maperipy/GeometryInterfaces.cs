// The maperipy geometry interfaces that Point, LineString, Polygon, the collections and the other shapes implement.
using System.Collections;
using System.Collections.Generic;

namespace maperipy
{
    public interface Geometry
    {
        Attributes attr { get; }

        /// <summary>
        /// GenericGeometryCollection rebuilds this on every read, while LineString and LinearRing
        /// cache it.
        /// </summary>
        BoundingBox bounding_box { get; }

        string geom_type { get; }

        int srid { get; }
    }

    public interface LinearGeometry
    {
        /// <summary>
        /// Reading coords on LineString and LinearRing clears their cached bounding box, so edits
        /// made through the returned list are seen on the next read.
        /// </summary>
        IList<Point> coords { get; }
    }

    public interface GeometryCollection : IEnumerable
    {
        IEnumerable geoms { get; }
    }

    public interface Attributes
    {
        IEnumerable<string> attr_keys { get; }

        object this[string attribute_name] { get; set; }

        void copy_from(Attributes attr);

        bool has(string key);

        bool has(string key, object value);
    }

    /// <summary>Line dash styles; the values are those of Karta.Painting.DashStyle (they are cast to each other).</summary>
    public enum LineStyle
    {
        NONE = 0,
        SOLID = 1,
        DASH = 2,
        DOT = 3,
        DASHDOT = 4,
        DASHDOTDOT = 5
    }
}
