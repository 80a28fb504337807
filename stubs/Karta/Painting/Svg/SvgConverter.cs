// Stand-in for the missing Karta renderer: turns a recorded map painting into SVG elements, Inkscape-flavoured (layers) or Illustrator-flavoured.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Text;
using System.Xml.Linq;
using Brejc.Cartography;
using Karta.Painting.DocPainting;
using Karta.Painting.Gdi;
using Karta.Painting.Svg.SvgDom;

namespace Karta.Painting.Svg
{
    public class SvgConverter : ISvgConverter
    {
        private static readonly XNamespace Svg = SvgDocument.SvgNamespace;
        private static readonly XNamespace XLink = "http://www.w3.org/1999/xlink";
        private static readonly XNamespace Inkscape = "http://www.inkscape.org/namespaces/inkscape";

        // Illustrator cannot open documents larger than this (in points).
        private const float IllustratorMaxSize = 16383;

        private readonly SvgCompatibilityMode mode;
        private readonly SvgIllustratorRenderingScalingMode illustratorScalingMode;
        private readonly Dictionary<string, string> externalImages = new Dictionary<string, string>();

        public SvgConverter(SvgCompatibilityMode mode, SvgIllustratorRenderingScalingMode illustratorScalingMode)
        {
            this.mode = mode;
            this.illustratorScalingMode = illustratorScalingMode;
        }

        public ISvgDocument ConvertToSvg(MapPaintDocument document, SvgGeneratorSettings settings)
        {
            float scale = settings.RenderingScale;
            if (this.mode == SvgCompatibilityMode.Illustrator && this.illustratorScalingMode == SvgIllustratorRenderingScalingMode.AutoScale)
            {
                float largest = Math.Max(document.Width, document.Height) * scale;
                if (largest > IllustratorMaxSize)
                {
                    scale *= IllustratorMaxSize / largest;
                }
            }

            XElement root = new XElement(
                Svg + "svg",
                new XAttribute("version", "1.1"),
                new XAttribute(XNamespace.Xmlns + "xlink", XLink.NamespaceName),
                new XAttribute("width", Number(document.Width * scale)),
                new XAttribute("height", Number(document.Height * scale)),
                new XAttribute("viewBox", string.Join(" ", Number(document.X), Number(document.Y), Number(document.Width), Number(document.Height))));
            if (this.mode == SvgCompatibilityMode.Inkscape)
            {
                root.Add(new XAttribute(XNamespace.Xmlns + "inkscape", Inkscape.NamespaceName));
            }

            root.Add(new XElement(
                Svg + "rect",
                new XAttribute("x", Number(document.X)),
                new XAttribute("y", Number(document.Y)),
                new XAttribute("width", Number(document.Width)),
                new XAttribute("height", Number(document.Height)),
                new XAttribute("fill", ColorText(document.BackgroundColor)),
                OpacityAttribute("fill-opacity", document.BackgroundColor)));

            Stack<XElement> groups = new Stack<XElement>();
            groups.Push(root);
            int groupCounter = 0;
            foreach (PaintDocElement element in document.Elements)
            {
                switch (element.Kind)
                {
                    case PaintDocElementKind.GroupStart:
                        XElement group = new XElement(Svg + "g", new XAttribute("id", "g" + (++groupCounter)));
                        if (this.mode == SvgCompatibilityMode.Inkscape && element.Text != null)
                        {
                            group.Add(new XAttribute(Inkscape + "groupmode", "layer"), new XAttribute(Inkscape + "label", element.Text));
                        }

                        groups.Peek().Add(group);
                        groups.Push(group);
                        break;
                    case PaintDocElementKind.GroupEnd:
                        if (groups.Count > 1)
                        {
                            groups.Pop();
                        }

                        break;
                    default:
                        XElement svgElement = this.ConvertElement(element, settings);
                        if (svgElement != null)
                        {
                            groups.Peek().Add(svgElement);
                        }

                        break;
                }
            }

            return new SvgDocument(root);
        }

        public IEnumerable<KeyValuePair<string, string>> ListExternalImagesUsed()
        {
            return this.externalImages;
        }

        private XElement ConvertElement(PaintDocElement element, SvgGeneratorSettings settings)
        {
            PaintStyling style = element.Style;
            RectangleF box = element.Rectangle;
            switch (element.Kind)
            {
                case PaintDocElementKind.Polyline:
                    return new XElement(Svg + "path", new XAttribute("d", PathData(element.Paths, false)), new XAttribute("fill", "none"), StrokeAttributes(style));
                case PaintDocElementKind.Polygon:
                    return Shape(new XElement(Svg + "path", new XAttribute("d", PathData(element.Paths, true)), new XAttribute("fill-rule", "evenodd")), element);
                case PaintDocElementKind.Rectangle:
                    return Shape(new XElement(Svg + "rect", new XAttribute("x", Number(box.X)), new XAttribute("y", Number(box.Y)), new XAttribute("width", Number(box.Width)), new XAttribute("height", Number(box.Height))), element);
                case PaintDocElementKind.Ellipse:
                    return Shape(new XElement(Svg + "ellipse", new XAttribute("cx", Number(box.X + box.Width / 2)), new XAttribute("cy", Number(box.Y + box.Height / 2)), new XAttribute("rx", Number(box.Width / 2)), new XAttribute("ry", Number(box.Height / 2))), element);
                case PaintDocElementKind.Text:
                    return this.Text(element, settings);
                case PaintDocElementKind.Image:
                    return new XElement(
                        Svg + "image",
                        new XAttribute("x", Number(box.X)),
                        new XAttribute("y", Number(box.Y)),
                        new XAttribute("width", Number(box.Width)),
                        new XAttribute("height", Number(box.Height)),
                        new XAttribute(XLink + "href", this.ImageReference(element.ImageLocation, settings)));
                default:
                    return null;
            }
        }

        private string ImageReference(string location, SvgGeneratorSettings settings)
        {
            if (string.IsNullOrEmpty(location))
            {
                return string.Empty;
            }

            string fileName = Path.GetFullPath(GdiPainter.IconFileName(location));
            if (!settings.MakeExternalImageReferencesLocal || settings.ExternalImagesDestinationDir == null)
            {
                return new Uri(fileName).AbsoluteUri;
            }

            string localName = Path.GetFileName(location);
            this.externalImages[fileName] = Path.Combine(settings.ExternalImagesDestinationDir, localName);
            return localName;
        }

        private XElement Text(PaintDocElement element, SvgGeneratorSettings settings)
        {
            PaintStyling style = element.Style;
            string anchor = element.HorizontalAlignment == Alignment.Center ? "middle" : element.HorizontalAlignment == Alignment.Far ? "end" : "start";
            string baseline = element.VerticalAlignment == Alignment.Center ? "middle" : element.VerticalAlignment == Alignment.Far ? "text-after-edge" : "text-before-edge";
            float fontSize = StyleReader.FontSize(style);
            FontStyle fontStyle = StyleReader.FontStyle(style);
            XElement text = new XElement(
                Svg + "text",
                new XAttribute("x", Number(element.Rectangle.X)),
                new XAttribute("y", Number(element.Rectangle.Y)),
                new XAttribute("font-family", StyleReader.FontFamily(style)),
                new XAttribute("font-size", Number(fontSize)),
                new XAttribute("text-anchor", anchor),
                new XAttribute("dominant-baseline", baseline),
                new XAttribute("fill", ColorText(StyleReader.FontColor(style))),
                OpacityAttribute("fill-opacity", StyleReader.FontColor(style)),
                element.Text);
            if ((fontStyle & FontStyle.Bold) != 0)
            {
                text.Add(new XAttribute("font-weight", "bold"));
            }

            if ((fontStyle & FontStyle.Italic) != 0)
            {
                text.Add(new XAttribute("font-style", "italic"));
            }

            if (settings.UsePrecisionTypography)
            {
                text.Add(new XAttribute("text-rendering", "geometricPrecision"));
            }

            float outlineWidth = StyleReader.TextOutlineWidth(style);
            if (outlineWidth > 0)
            {
                Color outline = StyleReader.TextOutlineColor(style);
                text.Add(
                    new XAttribute("stroke", ColorText(outline)),
                    OpacityAttribute("stroke-opacity", outline),
                    new XAttribute("stroke-width", Number(outlineWidth * 2)),
                    new XAttribute("stroke-linejoin", "round"),
                    new XAttribute("paint-order", "stroke"));
            }

            if (element.Angle != 0)
            {
                text.Add(new XAttribute("transform", string.Format(CultureInfo.InvariantCulture, "rotate({0} {1} {2})", Number(element.Angle), Number(element.Rectangle.X), Number(element.Rectangle.Y))));
            }

            return text;
        }

        private static XElement Shape(XElement shape, PaintDocElement element)
        {
            if (element.Operation == PaintOperation.Outline)
            {
                shape.Add(new XAttribute("fill", "none"));
            }
            else
            {
                Color fill = StyleReader.FillColor(element.Style);
                shape.Add(new XAttribute("fill", ColorText(fill)), OpacityAttribute("fill-opacity", fill));
            }

            if (element.Operation != PaintOperation.Fill)
            {
                shape.Add(StrokeAttributes(element.Style));
            }

            return shape;
        }

        private static object[] StrokeAttributes(PaintStyling style)
        {
            Color pen = StyleReader.PenColor(style);
            List<object> attributes = new List<object>
            {
                new XAttribute("stroke", ColorText(pen)),
                new XAttribute("stroke-width", Number(StyleReader.PenWidth(style))),
                new XAttribute("stroke-linecap", StyleReader.GetEnum(style, "line-end-cap", LineCap.Flat) == LineCap.Round ? "round" : StyleReader.GetEnum(style, "line-end-cap", LineCap.Flat) == LineCap.Square ? "square" : "butt"),
                new XAttribute("stroke-linejoin", StyleReader.GetEnum(style, "line-join", LineJoin.Round).ToString().ToLowerInvariant()),
            };
            if (pen.A < 255)
            {
                attributes.Add(OpacityAttribute("stroke-opacity", pen));
            }

            float width = StyleReader.PenWidth(style);
            switch (StyleReader.LineStyle(style))
            {
                case DashStyle.Dash:
                    attributes.Add(new XAttribute("stroke-dasharray", Number(width * 3) + "," + Number(width)));
                    break;
                case DashStyle.Dot:
                    attributes.Add(new XAttribute("stroke-dasharray", Number(width) + "," + Number(width)));
                    break;
                case DashStyle.DashDot:
                    attributes.Add(new XAttribute("stroke-dasharray", string.Join(",", Number(width * 3), Number(width), Number(width), Number(width))));
                    break;
                case DashStyle.DashDotDot:
                    attributes.Add(new XAttribute("stroke-dasharray", string.Join(",", Number(width * 3), Number(width), Number(width), Number(width), Number(width), Number(width))));
                    break;
                case DashStyle.None:
                    attributes[0] = new XAttribute("stroke", "none");
                    break;
            }

            return attributes.ToArray();
        }

        private static string PathData(IList<PointF[]> paths, bool closed)
        {
            StringBuilder data = new StringBuilder();
            foreach (PointF[] points in paths)
            {
                for (int i = 0; i < points.Length; i++)
                {
                    data.Append(i == 0 ? "M" : " L").Append(Number(points[i].X)).Append(',').Append(Number(points[i].Y));
                }

                if (closed && points.Length > 0)
                {
                    data.Append(" Z ");
                }
            }

            return data.ToString().Trim();
        }

        private static XAttribute OpacityAttribute(string name, Color color)
        {
            return color.A < 255 ? new XAttribute(name, Number(color.A / 255f)) : null;
        }

        private static string ColorText(Color color)
        {
            return string.Format(CultureInfo.InvariantCulture, "#{0:x2}{1:x2}{2:x2}", color.R, color.G, color.B);
        }

        private static string Number(float value)
        {
            return Math.Round(value, 3).ToString(CultureInfo.InvariantCulture);
        }
    }

    public class SvgConvertersFactory : ISvgConvertersFactory
    {
        public ISvgConverter CreateSvgConverterForInkscape()
        {
            return new SvgConverter(SvgCompatibilityMode.Inkscape, SvgIllustratorRenderingScalingMode.None);
        }

        public ISvgConverter CreateSvgConverterForIllustrator(SvgIllustratorRenderingScalingMode scalingMode)
        {
            return new SvgConverter(SvgCompatibilityMode.Illustrator, scalingMode);
        }

        public void Destroy(object component)
        {
        }
    }
}
