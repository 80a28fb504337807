// The rest of LineSymbol: painting the lines of multi-line strings and multi-polygons.
using System.Collections;

namespace maperipy
{
    public partial class LineSymbol
    {
        /// <summary>
        /// Each line string is painted separately through PaintLineString, with the same context
        /// and projection, in the collection's order. An empty collection paints nothing.
        /// </summary>
        private void PaintMultiLineString(PaintingContext context, MapProjection proj, MultiLineString multiLineString)
        {
            foreach (LineString lineString in multiLineString)
            {
                this.PaintLineString(context, proj, lineString.coords);
            }
        }

        /// <summary>
        /// Each polygon goes through the same PaintPolygon path as a single polygon, one after
        /// another.
        /// </summary>
        private void PaintMultiPolygon(PaintingContext context, MapProjection proj, MultiPolygon multiPolygon)
        {
            foreach (Polygon polygon in multiPolygon)
            {
                this.PaintPolygon(context, proj, polygon);
            }
        }
    }
}
