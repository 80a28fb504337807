// The rest of PolygonSymbol: painting multi-polygons (outlines in the border slot, otherwise fill and outline).
using System.Collections;
using System.Collections.Generic;

namespace maperipy
{
    public partial class PolygonSymbol
    {
        private static void PaintMultiPolygon(PaintingContext context, MapProjection proj, MultiPolygon multiPolygon)
        {
            // The operation is chosen once for the whole collection. During slot preparation only
            // outlines are drawn; otherwise each polygon is filled and outlined in one call.
            PaintOperation paintOperation = context.slot_preparation_phase ? PaintOperation.OUTLINE : PaintOperation.BOTH;
            foreach (Polygon polygon in multiPolygon)
            {
                // A new list per polygon keeps each polygon's projected holes with its own
                // exterior, so the holes of one polygon never cut into another.
                List<Brejc.Geometry.IPointF2List> interiors = new List<Brejc.Geometry.IPointF2List>();
                foreach (LinearRing interior in polygon.interiors)
                {
                    interiors.Add(proj.project(interior.coords));
                }

                context.draw_polygon(paintOperation, proj.project(polygon.exterior.coords), interiors);
            }
        }
    }
}
