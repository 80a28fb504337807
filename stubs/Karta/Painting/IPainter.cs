// Stand-in for the missing Karta renderer: the painter interface every graphics engine implements, and its registries.
using System.Collections.Generic;
using System.Drawing;
using Brejc.Cartography;
using Brejc.Common.Misc;
using Brejc.Geometry;
using Brejc.Rasters;
using Karta.Painting.DocPainting;

namespace Karta.Painting
{
    public interface IPainter
    {
        IBitmapRasterFileLoader BitmapFileLoader { get; }

        void BeginGroup(string groupName, PaintStyling style);

        void EndGroup();

        void UpdateStyle(PaintStyling style);

        void Clear(Color color);

        void DrawBitmap(IBitmapRaster bitmap, float x, float y, float width, float height);

        void DrawIcon(string iconLocation, float iconSize, Alignment horizontalAlignment, Alignment verticalAlignment, IList<ShapePlacement> placements);

        void DrawLines(IPointF2List points);

        void DrawText(string text, float x, float y, float maxWidth, Alignment horizontalAlignment, Alignment verticalAlignment);

        void DrawText(string text, IPointF2List pathPoints, float position, bool forwardDirection, float textCompression, float lineOffset, Alignment horizontalAlignment, PaintStyling style);

        void PaintMultipolygon(PaintOperation operation, PaintingPath path);

        void PaintPolygon(PaintOperation operation, IPointF2List points);

        void PaintRectangle(PaintOperation operation, float x, float y, float width, float height);

        void PaintShapes(PaintOperation operation, IShape shape, IList<ShapePlacement> placements);
    }

    public interface IPainterFactory : IFactory
    {
        IMapPaintDocPainter CreateMapPaintDocPainter();
    }

    public interface IPainterRegistry
    {
        bool HasPainter(string painterName);

        IPainter GetPainter(string painterName);
    }

    public interface IBitmapManager
    {
        IBitmapRasterFileLoader BitmapFileLoader { get; set; }
    }

    public interface ITextFormatterFactory
    {
        SizeF MeasureText(string text, PaintStyling style, float maxWidth);
    }
}
