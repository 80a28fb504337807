// Stand-in for the missing Karta renderer: a painter that records the painting into a MapPaintDocument (for SVG export).
using System.Collections.Generic;
using System.Drawing;
using Brejc.Cartography;
using Brejc.Geometry;
using Brejc.Rasters;
using Karta.Painting.Gdi;
using Karta.Painting.Shapes;

namespace Karta.Painting.DocPainting
{
    public class MapPaintDocPainter : IMapPaintDocPainter
    {
        private readonly MapPaintDocument document = new MapPaintDocument(0, 0);
        private readonly Stack<PaintStyling> styles = new Stack<PaintStyling>();
        private PaintStyling style = new PaintStyling();

        public MapPaintDocument Document
        {
            get { return this.document; }
        }

        public IBitmapRasterFileLoader BitmapFileLoader
        {
            get { return new BitmapRasterFileLoader(); }
        }

        public void BeginGroup(string groupName, PaintStyling style)
        {
            this.styles.Push(this.style);
            this.style = style ?? new PaintStyling();
            this.Add(PaintDocElementKind.GroupStart, PaintOperation.Both, null, RectangleF.Empty, groupName);
        }

        public void EndGroup()
        {
            if (this.styles.Count > 0)
            {
                this.style = this.styles.Pop();
                this.Add(PaintDocElementKind.GroupEnd, PaintOperation.Both, null, RectangleF.Empty, null);
            }
        }

        public void UpdateStyle(PaintStyling style)
        {
            this.style = style ?? new PaintStyling();
        }

        public void Clear(Color color)
        {
            this.document.Elements.Clear();
            this.document.BackgroundColor = color;
        }

        public void DrawBitmap(IBitmapRaster bitmap, float x, float y, float width, float height)
        {
            PaintDocElement element = this.Add(PaintDocElementKind.Image, PaintOperation.Fill, null, new RectangleF(x, y, width, height), null);
            element.ImageLocation = bitmap.FileName;
        }

        public void DrawIcon(string iconLocation, float iconSize, Alignment horizontalAlignment, Alignment verticalAlignment, IList<ShapePlacement> placements)
        {
            foreach (ShapePlacement placement in placements)
            {
                RectangleF box = new RectangleF(GdiPainter.Align(placement.X, iconSize, horizontalAlignment), GdiPainter.Align(placement.Y, iconSize, verticalAlignment), iconSize, iconSize);
                this.Add(PaintDocElementKind.Image, PaintOperation.Fill, null, box, null).ImageLocation = iconLocation;
            }
        }

        public void DrawLines(IPointF2List points)
        {
            if (points.PointsCount >= 2)
            {
                this.Add(PaintDocElementKind.Polyline, PaintOperation.Outline, new[] { GdiPainter.ToPoints(points) }, RectangleF.Empty, null);
            }
        }

        public void DrawText(string text, float x, float y, float maxWidth, Alignment horizontalAlignment, Alignment verticalAlignment)
        {
            if (string.IsNullOrEmpty(text))
            {
                return;
            }

            PaintDocElement element = this.Add(PaintDocElementKind.Text, PaintOperation.Fill, null, new RectangleF(x, y, maxWidth, 0), text);
            element.HorizontalAlignment = horizontalAlignment;
            element.VerticalAlignment = verticalAlignment;
        }

        public void DrawText(string text, IPointF2List pathPoints, float position, bool forwardDirection, float textCompression, float lineOffset, Alignment horizontalAlignment, PaintStyling style)
        {
            if (string.IsNullOrEmpty(text) || pathPoints.PointsCount < 2)
            {
                return;
            }

            PointF at;
            float angle;
            GdiPainter.PathPoint(pathPoints, position, out at, out angle);
            PaintDocElement element = this.Add(PaintDocElementKind.Text, PaintOperation.Fill, null, new RectangleF(at.X, at.Y - lineOffset, 100000, 0), text);
            element.Angle = forwardDirection ? angle : angle + 180;
            element.HorizontalAlignment = horizontalAlignment;
            element.VerticalAlignment = Alignment.Center;
            if (style != null)
            {
                element.Style = style.CloneStyle();
            }
        }

        public void PaintMultipolygon(PaintOperation operation, PaintingPath path)
        {
            List<PointF[]> rings = new List<PointF[]>();
            foreach (IPointF2List polygon in path.OuterPolygons)
            {
                rings.Add(GdiPainter.ToPoints(polygon));
            }

            foreach (IPointF2List polygon in path.InnerPolygons)
            {
                rings.Add(GdiPainter.ToPoints(polygon));
            }

            this.Add(PaintDocElementKind.Polygon, operation, rings, RectangleF.Empty, null);
        }

        public void PaintPolygon(PaintOperation operation, IPointF2List points)
        {
            this.Add(PaintDocElementKind.Polygon, operation, new[] { GdiPainter.ToPoints(points) }, RectangleF.Empty, null);
        }

        public void PaintRectangle(PaintOperation operation, float x, float y, float width, float height)
        {
            this.Add(PaintDocElementKind.Rectangle, operation, null, new RectangleF(x, y, width, height), null);
        }

        public void PaintShapes(PaintOperation operation, IShape shape, IList<ShapePlacement> placements)
        {
            EllipseShape ellipse = shape as EllipseShape;
            if (ellipse == null)
            {
                return;
            }

            foreach (ShapePlacement placement in placements)
            {
                RectangleF box = new RectangleF(ellipse.CenterX + placement.X - ellipse.RadiusX, ellipse.CenterY + placement.Y - ellipse.RadiusY, ellipse.RadiusX * 2, ellipse.RadiusY * 2);
                this.Add(PaintDocElementKind.Ellipse, operation, null, box, null);
            }
        }

        private PaintDocElement Add(PaintDocElementKind kind, PaintOperation operation, IList<PointF[]> paths, RectangleF rectangle, string text)
        {
            PaintDocElement element = new PaintDocElement
            {
                Kind = kind,
                Operation = operation,
                Style = this.style.CloneStyle(),
                Paths = paths,
                Rectangle = rectangle,
                Text = text,
            };
            this.document.Elements.Add(element);
            return element;
        }
    }
}
