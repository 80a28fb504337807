// Stand-in for the missing Karta renderer: paints with System.Drawing onto a bitmap (the output) or its named buffers.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using Brejc.Cartography;
using Brejc.Geometry;
using Brejc.Rasters;
using Karta.Painting.Shapes;

namespace Karta.Painting.Gdi
{
    public class GdiPainter : IGdiPainter, IDisposable
    {
        private readonly Bitmap output;
        private readonly float renderingScale;
        private readonly float originX;
        private readonly float originY;
        private readonly Dictionary<string, PaintingBuffer> buffers = new Dictionary<string, PaintingBuffer>();
        private readonly Dictionary<string, Image> icons = new Dictionary<string, Image>();
        private readonly Stack<PaintStyling> styles = new Stack<PaintStyling>();
        private Graphics graphics;
        private PaintStyling style = new PaintStyling();

        // libgdiplus text drawing is not safe from two threads at once (the map display paints on the GUI thread, exports on the script's): they take turns.
        public static readonly object TextLock = new object();

        // Paints onto the bitmap; view point (originX, originY) goes to the bitmap's top-left corner, view units are scaled by renderingScale.
        public GdiPainter(Bitmap output, float renderingScale, float originX, float originY)
        {
            this.output = output;
            this.renderingScale = renderingScale;
            this.originX = originX;
            this.originY = originY;
            this.graphics = this.CreateGraphics(output);
        }

        public IBitmapRasterFileLoader BitmapFileLoader
        {
            get { return new BitmapRasterFileLoader(); }
        }

        public bool HasBuffer(string bufferName)
        {
            return this.buffers.ContainsKey(bufferName);
        }

        public PaintingBuffer GetBuffer(string bufferName)
        {
            PaintingBuffer buffer;
            if (!this.buffers.TryGetValue(bufferName, out buffer))
            {
                buffer = new PaintingBuffer(bufferName, new Bitmap(this.output.Width, this.output.Height));
                this.buffers.Add(bufferName, buffer);
            }

            return buffer;
        }

        // Directs the painting to the named buffer, or to the output when the name is null.
        public void SwitchTarget(string bufferName)
        {
            this.graphics.Dispose();
            this.graphics = this.CreateGraphics(bufferName == null ? this.output : this.GetBuffer(bufferName).Bitmap);
        }

        // Copies a buffer onto the current target.
        public void PaintBuffer(string bufferName)
        {
            if (!this.HasBuffer(bufferName))
            {
                return;
            }

            GraphicsState state = this.graphics.Save();
            this.graphics.ResetTransform();
            this.graphics.DrawImageUnscaled(this.GetBuffer(bufferName).Bitmap, 0, 0);
            this.graphics.Restore(state);
        }

        public void BeginGroup(string groupName, PaintStyling style)
        {
            this.styles.Push(this.style);
            this.style = style ?? new PaintStyling();
        }

        public void EndGroup()
        {
            if (this.styles.Count > 0)
            {
                this.style = this.styles.Pop();
            }
        }

        public void UpdateStyle(PaintStyling style)
        {
            this.style = style ?? new PaintStyling();
        }

        public void Clear(Color color)
        {
            this.graphics.Clear(color);
        }

        public void DrawBitmap(IBitmapRaster bitmap, float x, float y, float width, float height)
        {
            this.graphics.DrawImage(bitmap.Bitmap, x, y, width, height);
        }

        public void DrawIcon(string iconLocation, float iconSize, Alignment horizontalAlignment, Alignment verticalAlignment, IList<ShapePlacement> placements)
        {
            Image icon = this.LoadIcon(iconLocation);
            if (icon == null)
            {
                return;
            }

            float width = iconSize;
            float height = iconSize * icon.Height / icon.Width;
            foreach (ShapePlacement placement in placements)
            {
                float x = Align(placement.X, width, horizontalAlignment);
                float y = Align(placement.Y, height, verticalAlignment);
                this.graphics.DrawImage(icon, x, y, width, height);
            }
        }

        public void DrawLines(IPointF2List points)
        {
            if (points.PointsCount < 2)
            {
                return;
            }

            using (Pen pen = this.CreatePen())
            {
                this.graphics.DrawLines(pen, ToPoints(points));
            }
        }

        public void DrawText(string text, float x, float y, float maxWidth, Alignment horizontalAlignment, Alignment verticalAlignment)
        {
            if (string.IsNullOrEmpty(text))
            {
                return;
            }

            lock (TextLock)
            using (Font font = CreateFont(this.style))
            using (StringFormat format = CreateStringFormat(horizontalAlignment, verticalAlignment))
            using (GraphicsPath path = new GraphicsPath())
            {
                SizeF size = this.graphics.MeasureString(text, font, maxWidth >= 100000 ? 100000 : (int)Math.Max(1, maxWidth));
                RectangleF box = new RectangleF(Align(x, size.Width, horizontalAlignment), Align(y, size.Height, verticalAlignment), size.Width + 1, size.Height + 1);
                path.AddString(text, font.FontFamily, (int)font.Style, font.Size, box, format);
                this.PaintText(path);
            }
        }

        public void DrawText(string text, IPointF2List pathPoints, float position, bool forwardDirection, float textCompression, float lineOffset, Alignment horizontalAlignment, PaintStyling style)
        {
            if (string.IsNullOrEmpty(text) || pathPoints.PointsCount < 2)
            {
                return;
            }

            PointF at;
            float angle;
            PathPoint(pathPoints, position, out at, out angle);
            if (!forwardDirection)
            {
                angle += 180;
            }

            GraphicsState state = this.graphics.Save();
            this.graphics.TranslateTransform(at.X, at.Y);
            this.graphics.RotateTransform(angle);
            PaintStyling previous = this.style;
            if (style != null)
            {
                this.style = style;
            }

            this.DrawText(text, 0, -lineOffset, 100000, horizontalAlignment, Alignment.Center);
            this.style = previous;
            this.graphics.Restore(state);
        }

        public void PaintMultipolygon(PaintOperation operation, PaintingPath path)
        {
            using (GraphicsPath graphicsPath = new GraphicsPath(FillMode.Alternate))
            {
                foreach (IPointF2List polygon in path.OuterPolygons)
                {
                    AddPolygon(graphicsPath, polygon);
                }

                foreach (IPointF2List polygon in path.InnerPolygons)
                {
                    AddPolygon(graphicsPath, polygon);
                }

                this.PaintPath(operation, graphicsPath);
            }
        }

        public void PaintPolygon(PaintOperation operation, IPointF2List points)
        {
            using (GraphicsPath graphicsPath = new GraphicsPath(FillMode.Alternate))
            {
                AddPolygon(graphicsPath, points);
                this.PaintPath(operation, graphicsPath);
            }
        }

        public void PaintRectangle(PaintOperation operation, float x, float y, float width, float height)
        {
            using (GraphicsPath graphicsPath = new GraphicsPath())
            {
                graphicsPath.AddRectangle(new RectangleF(x, y, width, height));
                this.PaintPath(operation, graphicsPath);
            }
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
                using (GraphicsPath graphicsPath = new GraphicsPath())
                {
                    graphicsPath.AddEllipse(
                        ellipse.CenterX + placement.X - ellipse.RadiusX,
                        ellipse.CenterY + placement.Y - ellipse.RadiusY,
                        ellipse.RadiusX * 2,
                        ellipse.RadiusY * 2);
                    this.PaintPath(operation, graphicsPath);
                }
            }
        }

        public void Dispose()
        {
            this.graphics.Dispose();
            foreach (PaintingBuffer buffer in this.buffers.Values)
            {
                buffer.Bitmap.Dispose();
            }

            foreach (Image icon in this.icons.Values)
            {
                if (icon != null)
                {
                    icon.Dispose();
                }
            }
        }

        public static Font CreateFont(PaintStyling style)
        {
            return new Font(StyleReader.FontFamily(style), StyleReader.FontSize(style), StyleReader.FontStyle(style), GraphicsUnit.Pixel);
        }

        public static float Align(float coordinate, float size, Alignment alignment)
        {
            switch (alignment)
            {
                case Alignment.Center:
                    return coordinate - size / 2;
                case Alignment.Far:
                    return coordinate - size;
                default:
                    return coordinate;
            }
        }

        // The point at the given fraction of the path's length and the direction (degrees) of the segment it lies on.
        public static void PathPoint(IPointF2List points, float fraction, out PointF point, out float angle)
        {
            float length = 0;
            for (int i = 1; i < points.PointsCount; i++)
            {
                length += Distance(points, i - 1, i);
            }

            float target = length * Math.Max(0, Math.Min(1, fraction));
            for (int i = 1; i < points.PointsCount; i++)
            {
                float segment = Distance(points, i - 1, i);
                if (target <= segment || i == points.PointsCount - 1)
                {
                    float t = segment > 0 ? Math.Min(1, target / segment) : 0;
                    float dx = points.GetX(i) - points.GetX(i - 1);
                    float dy = points.GetY(i) - points.GetY(i - 1);
                    point = new PointF(points.GetX(i - 1) + dx * t, points.GetY(i - 1) + dy * t);
                    angle = (float)(Math.Atan2(dy, dx) * 180 / Math.PI);
                    return;
                }

                target -= segment;
            }

            point = new PointF(points.GetX(0), points.GetY(0));
            angle = 0;
        }

        public static PointF[] ToPoints(IPointF2List points)
        {
            PointF[] result = new PointF[points.PointsCount];
            for (int i = 0; i < result.Length; i++)
            {
                result[i] = new PointF(points.GetX(i), points.GetY(i));
            }

            return result;
        }

        private static float Distance(IPointF2List points, int a, int b)
        {
            float dx = points.GetX(b) - points.GetX(a);
            float dy = points.GetY(b) - points.GetY(a);
            return (float)Math.Sqrt(dx * dx + dy * dy);
        }

        private static void AddPolygon(GraphicsPath path, IPointF2List polygon)
        {
            if (polygon.PointsCount >= 3)
            {
                path.AddPolygon(ToPoints(polygon));
            }
        }

        private static StringFormat CreateStringFormat(Alignment horizontalAlignment, Alignment verticalAlignment)
        {
            StringFormat format = new StringFormat();
            format.Alignment = ToStringAlignment(horizontalAlignment);
            format.LineAlignment = ToStringAlignment(verticalAlignment);
            return format;
        }

        private static StringAlignment ToStringAlignment(Alignment alignment)
        {
            switch (alignment)
            {
                case Alignment.Center:
                    return StringAlignment.Center;
                case Alignment.Far:
                    return StringAlignment.Far;
                default:
                    return StringAlignment.Near;
            }
        }

        private Graphics CreateGraphics(Bitmap bitmap)
        {
            Graphics g = Graphics.FromImage(bitmap);
            g.SmoothingMode = SmoothingMode.AntiAlias;
            g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;
            g.ScaleTransform(this.renderingScale, this.renderingScale);
            g.TranslateTransform(-this.originX, -this.originY);
            return g;
        }

        private Pen CreatePen()
        {
            Pen pen = new Pen(StyleReader.PenColor(this.style), StyleReader.PenWidth(this.style));
            pen.StartCap = ToGdiCap(StyleReader.GetEnum(this.style, "line-start-cap", LineCap.Flat));
            pen.EndCap = ToGdiCap(StyleReader.GetEnum(this.style, "line-end-cap", LineCap.Flat));
            switch (StyleReader.GetEnum(this.style, "line-join", LineJoin.Round))
            {
                case LineJoin.Bevel:
                    pen.LineJoin = System.Drawing.Drawing2D.LineJoin.Bevel;
                    break;
                case LineJoin.Miter:
                    pen.LineJoin = System.Drawing.Drawing2D.LineJoin.Miter;
                    break;
                default:
                    pen.LineJoin = System.Drawing.Drawing2D.LineJoin.Round;
                    break;
            }

            switch (StyleReader.LineStyle(this.style))
            {
                case DashStyle.Dash:
                    pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dash;
                    break;
                case DashStyle.Dot:
                    pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dot;
                    break;
                case DashStyle.DashDot:
                    pen.DashStyle = System.Drawing.Drawing2D.DashStyle.DashDot;
                    break;
                case DashStyle.DashDotDot:
                    pen.DashStyle = System.Drawing.Drawing2D.DashStyle.DashDotDot;
                    break;
                case DashStyle.None:
                    pen.Color = Color.Transparent;
                    break;
            }

            return pen;
        }

        private static System.Drawing.Drawing2D.LineCap ToGdiCap(LineCap cap)
        {
            switch (cap)
            {
                case LineCap.Round:
                    return System.Drawing.Drawing2D.LineCap.Round;
                case LineCap.Square:
                    return System.Drawing.Drawing2D.LineCap.Square;
                default:
                    return System.Drawing.Drawing2D.LineCap.Flat;
            }
        }

        private void PaintPath(PaintOperation operation, GraphicsPath path)
        {
            if (operation != PaintOperation.Outline)
            {
                using (Brush brush = new SolidBrush(StyleReader.FillColor(this.style)))
                {
                    this.graphics.FillPath(brush, path);
                }
            }

            if (operation != PaintOperation.Fill)
            {
                using (Pen pen = this.CreatePen())
                {
                    this.graphics.DrawPath(pen, path);
                }
            }
        }

        private void PaintText(GraphicsPath path)
        {
            float outlineWidth = StyleReader.TextOutlineWidth(this.style);
            if (outlineWidth > 0)
            {
                using (Pen pen = new Pen(StyleReader.TextOutlineColor(this.style), outlineWidth * 2))
                {
                    pen.LineJoin = System.Drawing.Drawing2D.LineJoin.Round;
                    this.graphics.DrawPath(pen, path);
                }
            }

            using (Brush brush = new SolidBrush(StyleReader.FontColor(this.style)))
            {
                this.graphics.FillPath(brush, path);
            }
        }

        // An icon's file: as given (or from the current folder), else in the program's folder.
        public static string IconFileName(string iconLocation)
        {
            return File.Exists(iconLocation) ? iconLocation : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, iconLocation);
        }

        private Image LoadIcon(string iconLocation)
        {
            Image icon;
            if (!this.icons.TryGetValue(iconLocation, out icon))
            {
                string fileName = IconFileName(iconLocation);
                try
                {
                    icon = File.Exists(fileName) ? Image.FromFile(fileName) : null;
                }
                catch (OutOfMemoryException)
                {
                    // System.Drawing's answer to a file that is no bitmap (an SVG icon, for one): the icon is left out.
                    icon = null;
                }

                this.icons.Add(iconLocation, icon);
            }

            return icon;
        }
    }
}
