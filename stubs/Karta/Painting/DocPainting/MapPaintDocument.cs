// Stand-in for the missing Karta renderer: a recorded map painting (what export-svg converts to SVG).
using System.Collections.Generic;
using System.Drawing;
using Brejc.Cartography;
using Brejc.Common.Documents;

namespace Karta.Painting.DocPainting
{
    public enum PaintDocElementKind
    {
        Polyline,
        Polygon,
        Rectangle,
        Ellipse,
        Text,
        Image,
        GroupStart,
        GroupEnd,
    }

    public class PaintDocElement
    {
        public PaintDocElementKind Kind { get; set; }

        public PaintOperation Operation { get; set; }

        public PaintStyling Style { get; set; }

        public IList<PointF[]> Paths { get; set; }

        public RectangleF Rectangle { get; set; }

        public string Text { get; set; }

        // The text's rotation (degrees, clockwise) around its anchor point.
        public float Angle { get; set; }

        public Alignment HorizontalAlignment { get; set; }

        public Alignment VerticalAlignment { get; set; }

        public string ImageLocation { get; set; }
    }

    public class MapPaintDocument : IDocument
    {
        private readonly List<PaintDocElement> elements = new List<PaintDocElement>();

        public MapPaintDocument(float width, float height)
        {
            this.Width = width;
            this.Height = height;
        }

        public string DocumentId
        {
            get { return "MapPaintDocument_" + this.GetHashCode(); }
        }

        public string DocumentTitle
        {
            get { return "Map"; }
        }

        // The view rectangle the document shows (view coordinates).
        public float X { get; set; }

        public float Y { get; set; }

        public float Width { get; set; }

        public float Height { get; set; }

        public Color BackgroundColor { get; set; }

        public IList<PaintDocElement> Elements
        {
            get { return this.elements; }
        }
    }

    public interface IMapPaintDocPainter : IPainter
    {
        MapPaintDocument Document { get; }
    }
}
