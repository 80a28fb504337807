using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.CodeDom.Compiler;

namespace maperipy
{
    using IronPython.Runtime;

    [GeneratedCode("python", @"1.0")]
    public class PaintingContext
    {
        private readonly Karta.IMapRenderingContext nativeContext;
        private readonly Brejc.MapProjections.IMapNavigator mapNavigator;

        private GeometryUtils geomUtils;

        private BoundingBox _viewport;

        public bool high_speed
        {
            get
            {
                return ((nativeContext.MapRenderingSettings.Options
                    & Karta.MapRenderingOptions.HighSpeed) != 0);
            }
        }

        public GeometryUtils geom_utils
        {
            get
            {
                return geomUtils;
            }
        }


        public BoundingBox viewport
        {
            get
            {
                return _viewport;
            }
        }


        public int paint_event_id
        {
            get
            {
                return nativeContext.PaintEventId;
            }
        }


        public int slot_layer
        {
            get
            {
                return nativeContext.CurrentSlot.Layer;
            }
        }


        public bool slot_preparation_phase
        {
            get
            {
                return nativeContext.CurrentSlot.PreparationPhase;
            }
        }


        public int slot_order_id
        {
            get
            {
                return nativeContext.CurrentSlot.OrderId;
            }
        }


        public double zoom
        {
            get
            {
                return nativeContext.CurrentZoom;
            }
        }

        public Karta.IMapRenderingContext NativeContext
        {
            get
            {
                return this.nativeContext;
            }
        }

        public Brejc.MapProjections.IMapNavigator MapNavigator
        {
            get
            {
                return this.mapNavigator;
            }
        }

        internal PaintingContext(Karta.IMapRenderingContext nativeContext)
        {
            this.nativeContext = nativeContext;
            this.mapNavigator = nativeContext.MapProjection.CreateNavigator();

            this.geomUtils = new GeometryUtils();
            geomUtils.initialize(nativeContext);
            this._viewport = new BoundingBox(0,
                nativeContext.Viewport.X,
                nativeContext.Viewport.Y,
                nativeContext.Viewport.X + nativeContext.Viewport.LogicalWidth,
                nativeContext.Viewport.Y + nativeContext.Viewport.LogicalHeight
                );
        }

        public void draw_bitmap(Bitmap bitmap, float x, float y, float width, float height)
        {
            nativeContext.Painter.DrawBitmap(bitmap.NativeBitmapRaster, x, y, width, height);
        }

        public void draw_circle(PaintOperation paint_operation, float x, float y, float r)
        {
            Karta.Painting.IShape shape = new Karta.Painting.Shapes.EllipseShape(x, y, r);
            nativeContext.Painter.PaintShapes(ToNativePaintOperation(paint_operation), shape,
                new Karta.Painting.ShapePlacement[] { new Karta.Painting.ShapePlacement(0, 0) });
        }

        public void draw_icons(string icon_location, float icon_size, Alignment halign,
            Alignment valign, IEnumerable<PythonTuple> placements)
        {
            List<Karta.Painting.ShapePlacement> nativePlacements = new List<Karta.Painting.ShapePlacement>();
            foreach (PythonTuple placement in placements)
            {
                PythonHelper.Assert(placement.Count >= 2, "invalid icon placement tuple, it has too few elements");
                Karta.Painting.ShapePlacement native;
                if (placement.Count == 2)
                {
                    native = new Karta.Painting.ShapePlacement(Convert.ToSingle(placement[0]), Convert.ToSingle(placement[1]));
                }
                else
                {
                    native = new Karta.Painting.ShapePlacement(Convert.ToSingle(placement[0]), Convert.ToSingle(placement[1]), Convert.ToSingle(placement[2]));
                }
                nativePlacements.Add(native);
            }
            nativeContext.Painter.DrawIcon(icon_location, icon_size, ToNativeAlignment(halign),
                ToNativeAlignment(valign), nativePlacements);
        }


        public void draw_icons(string icon_location, float icon_size, Alignment halign,
            Alignment valign, IEnumerable<ViewPoint> placements)
        {
            List<Karta.Painting.ShapePlacement> nativePlacements = new List<Karta.Painting.ShapePlacement>();
            foreach (ViewPoint placement in placements)
            {
                var native = new Karta.Painting.ShapePlacement(placement.x, placement.y);

                nativePlacements.Add(native);
            }
            nativeContext.Painter.DrawIcon(icon_location, icon_size, ToNativeAlignment(halign),
                ToNativeAlignment(valign), nativePlacements);
        }


        public void draw_line(ViewPoint point1, ViewPoint point2)
        {
            Brejc.Geometry.PointF2Array points = new Brejc.Geometry.PointF2Array(2);
            points.SetPoint(0, point1.ToPointF2());
            points.SetPoint(1, point2.ToPointF2());
            nativeContext.Painter.DrawLines(points);
        }

        [MaperipyDocsIgnore]
        public void draw_line_string(Brejc.Geometry.IPointF2List points)
        {
            nativeContext.Painter.DrawLines(points);
        }

        public void draw_line_string(IList<ViewPoint> points)
        {
            var lineString = new Brejc.Geometry.PointF2List(points.Count);
            foreach (ViewPoint point in points)
            {
                lineString.AddPoint(point.ToPointF2());
            }
            nativeContext.Painter.DrawLines(lineString);
        }

        [MaperipyDocsIgnore]
        public void draw_polygon(PaintOperation paintOperation, Brejc.Geometry.IPointF2List exterior, IEnumerable<Brejc.Geometry.IPointF2List> interiors)
        {
            Karta.Painting.PaintingPath path = new Karta.Painting.PaintingPath();
            path.AddOuterPolygon(exterior);
            foreach (Brejc.Geometry.IPointF2List interior in interiors)
            {
                path.AddInnerPolygon(interior);
            }
            nativeContext.Painter.PaintMultipolygon(ToNativePaintOperation(paintOperation), path);
        }

        [MaperipyDocsIgnore]
        public void draw_polygon(PaintOperation paint_operation, Brejc.Geometry.IPointF2List points)
        {
            nativeContext.Painter.PaintPolygon(ToNativePaintOperation(paint_operation), points);
        }

        public void draw_rectangle(PaintOperation paint_operation, float x, float y, float width, float height)
        {
            nativeContext.Painter.PaintRectangle(ToNativePaintOperation(paint_operation), x, y, width, height);
        }

        public void draw_text(string text, float x, float y, float max_width, Alignment halign, Alignment valign)
        {
            nativeContext.Painter.DrawText(text, x, y, max_width, ToNativeAlignment(halign), ToNativeAlignment(valign));
        }

        public void draw_text(string text, ViewPoint point, float max_width, Alignment halign, Alignment valign)
        {
            nativeContext.Painter.DrawText(text, point.x, point.y, max_width, ToNativeAlignment(halign), ToNativeAlignment(valign));
        }

        [MaperipyDocsIgnore]
        public void draw_text(string text, Brejc.Geometry.IPointF2List path_points,
            float position, bool forward_direction, float text_compression, float line_offset, Alignment halign)
        {
            nativeContext.Painter.DrawText(text, path_points, position, forward_direction,
                text_compression, line_offset, ToNativeAlignment(halign), null);
        }

        public MapProjection get_projection(int srid)
        {
            Brejc.MapProjections.IMapProjection nativeProjection =
                this.nativeContext.MapProjection.GetProjectionForSrid(srid);
            return new MapProjection(nativeProjection);
        }

        public bool is_visible(ViewPoint point, float buffer)
        {
            if (viewport.min_x - point.x >= buffer) return false;
            if (viewport.min_y - point.y >= buffer) return false;
            if (point.x - viewport.max_x >= buffer) return false;
            if (point.y - viewport.max_y >= buffer) return false;
            return true;
        }

        public double scale_calc(string definition)
        {
            Brejc.OsmLibrary.Properties.NumericZoomableValue nzv =
                Brejc.OsmLibrary.Properties.NumericZoomableValue.Parse(definition);
            double scale = this.mapNavigator.GetMapScale(100);
            this.nativeContext.SetReferenceValue(scale);
            return nzv.CalculateValueUsingReferenceValue(this.nativeContext);
        }

        public void set_style(PaintStyle style)
        {
            nativeContext.Painter.BeginGroup(null, style.Inner);
        }

        public void update_style(PaintStyle style)
        {
            nativeContext.Painter.UpdateStyle(style.Inner);
        }

        public double zoom_calc(string definition)
        {
            Brejc.OsmLibrary.Properties.NumericZoomableValue nzv =
                Brejc.OsmLibrary.Properties.NumericZoomableValue.Parse(definition);
            this.nativeContext.SetReferenceValue(this.nativeContext.CurrentZoom);
            return nzv.CalculateValue(this.nativeContext);
        }

        private static Brejc.Geometry.IPointF2List ToPointF2List(IList<ViewPoint> points)
        {
            Brejc.Geometry.PointF2Array pointArray = new Brejc.Geometry.PointF2Array(points.Count);
            for (int i = 0; i < points.Count; i++)
            {
                pointArray.SetPoint(i, points[i].x, points[i].y);
            }
            return pointArray;
        }

        private static Karta.Painting.PaintOperation ToNativePaintOperation(PaintOperation paintOperation)
        {
            switch(paintOperation)
            {
                case PaintOperation.OUTLINE:
                    return Karta.Painting.PaintOperation.Outline;
                case PaintOperation.FILL:
                    return Karta.Painting.PaintOperation.Fill;
                case PaintOperation.BOTH:
                    return Karta.Painting.PaintOperation.Both;
                default:
                    throw new ArgumentOutOfRangeException("paintOperation");
            }
        }

        private static Karta.Alignment ToNativeAlignment(Alignment alignment)
        {
            return (Karta.Alignment)alignment;
        }
    }
}
