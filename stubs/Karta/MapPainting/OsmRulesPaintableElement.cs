// Stand-in for the missing Karta renderer: paints OSM data as the ruleset says (areas filled, lines stroked, shapes, icons, text labels).
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Brejc.Cartography;
using Brejc.Cartography.AutoLabelPlacement;
using Brejc.Geometry;
using Brejc.MapProjections;
using Brejc.OsmLibrary;
using Brejc.SpatialReferencing;
using Karta.Painting;
using Karta.Painting.Gdi;
using Karta.Painting.Shapes;
using Karta.RenderingRules;

namespace Karta.MapPainting
{
    public class OsmRulesPaintableElement : IPaintableMapElement
    {
        private static readonly TextFormatterFactory TextMeasurer = new TextFormatterFactory();

        private readonly IInMemoryOsmDataSource osmData;
        private readonly IRenderingRuleset rules;
        private readonly int ownerLayerId;
        private List<Item> evaluatedItems;
        private int evaluatedPaintEventId;

        public OsmRulesPaintableElement(int ownerLayerId, IInMemoryOsmDataSource osmData, IRenderingRuleset rules)
        {
            this.osmData = osmData;
            this.rules = rules;
            this.ownerLayerId = ownerLayerId;
        }

        // OSM data is painted at cycle 100 by default: above background images (-1000), below images (200) and Python symbols.
        public static void RegisterSlots(IMapPaintingSlotsRegistry registry, int layerId, IInMemoryOsmDataSource osmData, IRenderingRuleset rules, int paintingCycle = 100)
        {
            registry.RegisterSlot("osm", new OsmRulesPaintableElement(layerId, osmData, rules), paintingCycle, 0, false, layerId);
        }

        public int OwnerLayerId
        {
            get { return this.ownerLayerId; }
        }

        public void Paint(IMapRenderingContext context)
        {
            List<Item> items = this.Evaluate(context);
            IPainter painter = context.Painter;
            double zoom = context.CurrentZoom;
            foreach (Item item in items.Where(x => x.Drawing.DrawType == "fill"))
            {
                painter.UpdateStyle(FillStyle(item.Drawing, zoom));
                PaintArea(painter, item, PaintOperation.Fill);
                if (Number(item.Drawing, "border-width", zoom, 0) > 0)
                {
                    painter.UpdateStyle(BorderStyle(item.Drawing, zoom, 0));
                    PaintArea(painter, item, PaintOperation.Outline);
                }
            }

            List<Item> lines = items.Where(x => x.Drawing.DrawType == "line").ToList();
            foreach (Item item in lines.Where(x => Number(x.Drawing, "border-width", zoom, 0) > 0))
            {
                painter.UpdateStyle(BorderStyle(item.Drawing, zoom, Number(item.Drawing, "line-width", zoom, 1)));
                PaintLine(painter, item);
            }

            foreach (Item item in lines)
            {
                painter.UpdateStyle(LineStyle(item.Drawing, zoom));
                PaintLine(painter, item);
            }

            foreach (Item item in items.Where(x => x.Drawing.DrawType == "shape" || x.Drawing.DrawType == "icon"))
            {
                PointF at = item.Anchor;
                if (item.Drawing.DrawType == "icon" && item.Drawing.GetProperty("icon-image") != null)
                {
                    float size = (float)Number(item.Drawing, "icon-width", zoom, 16);
                    painter.DrawIcon(item.Drawing.GetProperty("icon-image").TextAt(zoom), size, Alignment.Center, Alignment.Center, new[] { new ShapePlacement(at.X, at.Y) });
                    continue;
                }

                float shapeSize = (float)Number(item.Drawing, "shape-size", zoom, 6);
                painter.UpdateStyle(ShapeStyle(item.Drawing, zoom));
                string shape = Text(item.Drawing, "shape", zoom, "circle");
                if (shape == "square")
                {
                    painter.PaintRectangle(PaintOperation.Both, at.X - shapeSize / 2, at.Y - shapeSize / 2, shapeSize, shapeSize);
                }
                else
                {
                    painter.PaintShapes(PaintOperation.Both, new EllipseShape(at.X, at.Y, shapeSize / 2), new[] { new ShapePlacement(0, 0) });
                }
            }
        }

        public void CollectLabels(LabelPlacementProblem labels, IMapRenderingContext context)
        {
            double zoom = context.CurrentZoom;
            foreach (Item item in this.Evaluate(context).Where(x => x.Drawing.DrawType == "text"))
            {
                string text = LabelText(item, zoom);
                if (string.IsNullOrEmpty(text))
                {
                    continue;
                }

                PaintStyling style = TextStyle(item.Drawing, zoom);
                float maxWidth = (float)Number(item.Drawing, "text-max-width", zoom, 10) * StyleReader.FontSize(style);
                SizeF size = TextMeasurer.MeasureText(text, style, item.Points != null && item.Kind == FeatureType.Line ? 100000 : maxWidth);
                PointF at = item.Anchor;
                float angle = 0;
                if (item.Kind == FeatureType.Line && item.Points != null)
                {
                    GdiPainter.PathPoint(item.Points, 0.5f, out at, out angle);
                    if (angle > 90 || angle < -90)
                    {
                        angle += 180;
                    }
                }

                // Point labels go below the point (and its shape), unless the rules say otherwise.
                double defaultOffset = item.Kind == FeatureType.Point ? (Number(item.Drawing, "shape-size", zoom, 0) / 2) + (StyleReader.FontSize(style) * 0.8) : 0;
                at = new PointF(at.X + (float)Number(item.Drawing, "text-offset-horizontal", zoom, 0), at.Y + (float)Number(item.Drawing, "text-offset-vertical", zoom, defaultOffset));
                double radians = angle * Math.PI / 180;
                float halfWidth = (float)(Math.Abs(Math.Cos(radians)) * size.Width + Math.Abs(Math.Sin(radians)) * size.Height) / 2;
                float halfHeight = (float)(Math.Abs(Math.Sin(radians)) * size.Width + Math.Abs(Math.Cos(radians)) * size.Height) / 2;
                Bounds2 box = new Bounds2(at.X - halfWidth, at.Y - halfHeight, at.X + halfWidth, at.Y + halfHeight);
                labels.AddLabel(new TextLabel(this, text, style, at, angle, maxWidth, box));
            }
        }

        public void PaintLabels(LabelPlacementSolution labels, IMapRenderingContext context)
        {
            foreach (ILabelPlacement placement in labels.EnumerateLabelsForMapElement(this))
            {
                TextLabel label = (TextLabel)placement.Label;
                context.Painter.UpdateStyle(label.Style);
                if (label.Angle == 0)
                {
                    context.Painter.DrawText(label.Text, label.At.X, label.At.Y, label.MaxWidth, Alignment.Center, Alignment.Center);
                }
                else
                {
                    double radians = label.Angle * Math.PI / 180;
                    PointF2Array path = new PointF2Array(2);
                    path.SetPoint(0, label.At.X - (float)Math.Cos(radians), label.At.Y - (float)Math.Sin(radians));
                    path.SetPoint(1, label.At.X + (float)Math.Cos(radians), label.At.Y + (float)Math.Sin(radians));
                    context.Painter.DrawText(label.Text, path, 0.5f, true, 1, 0, Alignment.Center, null);
                }
            }
        }

        public IPaintableMapElement CloneElementForRendering()
        {
            return new OsmRulesPaintableElement(this.ownerLayerId, this.osmData, this.rules);
        }

        private static void PaintArea(IPainter painter, Item item, PaintOperation operation)
        {
            if (item.Rings == null)
            {
                return;
            }

            PaintingPath path = new PaintingPath();
            foreach (IPointF2List ring in item.Rings)
            {
                path.AddOuterPolygon(ring);
            }

            painter.PaintMultipolygon(operation, path);
        }

        private static void PaintLine(IPainter painter, Item item)
        {
            if (item.Points != null)
            {
                painter.DrawLines(item.Points);
            }
            else if (item.Rings != null)
            {
                foreach (IPointF2List ring in item.Rings)
                {
                    painter.DrawLines(ring);
                }
            }
        }

        private static string LabelText(Item item, double zoom)
        {
            string key = Text(item.Drawing, "text-func", zoom, "name");
            foreach (Tag tag in item.Tags)
            {
                if (tag.Key == key)
                {
                    return tag.Value;
                }
            }

            return null;
        }

        private static PaintStyling FillStyle(FeatureDrawing drawing, double zoom)
        {
            PaintStyling style = new PaintStyling();
            SetColor(style, "fill", Color(drawing, "fill-color", zoom, System.Drawing.Color.FromArgb(0xCC, 0xCC, 0xCC)), Number(drawing, "fill-opacity", zoom, 1));
            return style;
        }

        private static PaintStyling BorderStyle(FeatureDrawing drawing, double zoom, double lineWidth)
        {
            PaintStyling style = new PaintStyling();
            SetColor(style, "pen", Color(drawing, "border-color", zoom, System.Drawing.Color.Black), Number(drawing, "border-opacity", zoom, 1));
            style.Set("pen-width", (float)(lineWidth + 2 * Number(drawing, "border-width", zoom, 0)));
            style.Set("line-style", DashStyle.Solid);
            style.Set("line-join", LineJoin.Round);
            return style;
        }

        private static PaintStyling LineStyle(FeatureDrawing drawing, double zoom)
        {
            PaintStyling style = new PaintStyling();
            SetColor(style, "pen", Color(drawing, "line-color", zoom, System.Drawing.Color.Black), Number(drawing, "line-opacity", zoom, 1));
            style.Set("pen-width", (float)Number(drawing, "line-width", zoom, 1));
            style.Set("line-start-cap", Cap(Text(drawing, "line-start-cap", zoom, "none")));
            style.Set("line-end-cap", Cap(Text(drawing, "line-end-cap", zoom, "none")));
            style.Set("line-join", LineJoin.Round);
            switch (Text(drawing, "line-style", zoom, "solid"))
            {
                case "dash":
                case "dashlong":
                    style.Set("line-style", DashStyle.Dash);
                    break;
                case "dot":
                    style.Set("line-style", DashStyle.Dot);
                    break;
                case "dashdot":
                    style.Set("line-style", DashStyle.DashDot);
                    break;
                case "none":
                    style.Set("line-style", DashStyle.None);
                    break;
                default:
                    style.Set("line-style", DashStyle.Solid);
                    break;
            }

            return style;
        }

        private static PaintStyling ShapeStyle(FeatureDrawing drawing, double zoom)
        {
            PaintStyling style = new PaintStyling();
            SetColor(style, "fill", Color(drawing, "fill-color", zoom, System.Drawing.Color.White), Number(drawing, "fill-opacity", zoom, 1));
            SetColor(style, "pen", Color(drawing, "line-color", zoom, System.Drawing.Color.Black), Number(drawing, "line-opacity", zoom, 1));
            style.Set("pen-width", (float)Number(drawing, "line-width", zoom, 1));
            return style;
        }

        private static PaintStyling TextStyle(FeatureDrawing drawing, double zoom)
        {
            PaintStyling style = new PaintStyling();
            style.Set("font-family", Text(drawing, "font-family", zoom, "Arial"));
            style.Set("font-size", (float)Number(drawing, "font-size", zoom, 10));
            style.Set("font-bold", Text(drawing, "font-weight", zoom, "normal") == "bold");
            style.Set("font-italic", Text(drawing, "font-style", zoom, "normal") == "italic");
            SetColor(style, "font", Color(drawing, "text-color", zoom, System.Drawing.Color.Black), Number(drawing, "text-opacity", zoom, 1));
            style.Set("text-outline-width", (float)Number(drawing, "text-halo-width", zoom, 0));
            style.Set("text-outline-color", Color(drawing, "text-halo-color", zoom, System.Drawing.Color.White).ToArgb());
            style.Set("text-outline-opacity", (float)Number(drawing, "text-halo-opacity", zoom, 1));
            return style;
        }

        private static void SetColor(PaintStyling style, string prefix, Color color, double opacity)
        {
            style.Set(prefix + "-color", color.ToArgb());
            style.Set(prefix + "-opacity", (float)opacity);
        }

        private static LineCap Cap(string text)
        {
            return text == "round" ? LineCap.Round : text == "square" ? LineCap.Square : LineCap.Flat;
        }

        private static double Number(FeatureDrawing drawing, string name, double zoom, double defaultValue)
        {
            RenderingPropertyValue value = drawing.GetProperty(name);
            return value == null ? defaultValue : value.GetNumber(zoom, defaultValue);
        }

        private static string Text(FeatureDrawing drawing, string name, double zoom, string defaultValue)
        {
            RenderingPropertyValue value = drawing.GetProperty(name);
            return value == null ? defaultValue : value.TextAt(zoom).Trim().ToLowerInvariant();
        }

        private static Color Color(FeatureDrawing drawing, string name, double zoom, Color defaultValue)
        {
            RenderingPropertyValue value = drawing.GetProperty(name);
            return value == null ? defaultValue : value.GetColor(zoom);
        }

        // The rules run once per paint: painting and label collecting share the result.
        private List<Item> Evaluate(IMapRenderingContext context)
        {
            if (this.evaluatedItems == null || this.evaluatedPaintEventId != context.PaintEventId)
            {
                this.evaluatedItems = this.EvaluateRules(context);
                this.evaluatedPaintEventId = context.PaintEventId;
            }

            return this.evaluatedItems;
        }

        private List<Item> EvaluateRules(IMapRenderingContext context)
        {
            List<Item> items = new List<Item>();
            if (this.osmData == null || this.rules == null)
            {
                return items;
            }

            IMapProjection projection = context.MapProjection.GetProjectionForSrid(Srids.Wgs84);
            IMapViewport viewport = context.Viewport;
            Bounds2 view = new Bounds2(viewport.X, viewport.Y, viewport.X + viewport.LogicalWidth, viewport.Y + viewport.LogicalHeight);
            double zoom = context.CurrentZoom;

            foreach (OsmNode node in this.osmData.Nodes)
            {
                if (!node.IsTagged)
                {
                    continue;
                }

                PointF2 point = projection.Project(new PointD2(node.X, node.Y));
                if (!view.Contains(point.X, point.Y))
                {
                    continue;
                }

                this.AddItems(items, node.Tags, FeatureType.Point, zoom, null, null, new PointF(point.X, point.Y));
            }

            foreach (OsmWay way in this.osmData.Ways)
            {
                if (!way.IsTagged)
                {
                    continue;
                }

                PointF2Array points = this.ProjectWay(way, projection);
                if (points == null || !view.Intersects(PointsBounds(points)))
                {
                    continue;
                }

                bool closed = way.IsClosed && way.NodesCount >= 4;
                FeatureType types = closed ? FeatureType.Line | FeatureType.Area : FeatureType.Line;
                Bounds2 bounds = PointsBounds(points);
                this.AddItems(items, way.Tags, types, zoom, points, closed ? new IPointF2List[] { points } : null, new PointF((float)bounds.Center.X, (float)bounds.Center.Y));
            }

            foreach (OsmRelation relation in this.osmData.Relations)
            {
                if (relation.GetTagValue("type") != "multipolygon")
                {
                    continue;
                }

                List<IPointF2List> rings = new List<IPointF2List>();
                Bounds2 bounds = new Bounds2();
                foreach (OsmRelationMember member in relation.Members)
                {
                    if (member.MemberReference.ReferenceType == OsmReferenceType.Way && this.osmData.HasWay(member.MemberReference.ReferenceId))
                    {
                        PointF2Array ring = this.ProjectWay(this.osmData.GetWay(member.MemberReference.ReferenceId), projection);
                        if (ring != null)
                        {
                            rings.Add(ring);
                            bounds.ExtendWith(PointsBounds(ring));
                        }
                    }
                }

                if (rings.Count > 0 && view.Intersects(bounds))
                {
                    Tag[] tags = relation.Tags.Where(x => x.Key != "type").ToArray();
                    this.AddItems(items, tags, FeatureType.Area, zoom, null, rings, new PointF((float)bounds.Center.X, (float)bounds.Center.Y));
                }
            }

            return items;
        }

        private void AddItems(List<Item> items, Tag[] tags, FeatureType types, double zoom, IPointF2List points, IList<IPointF2List> rings, PointF anchor)
        {
            foreach (FeatureDrawing drawing in this.rules.Evaluate(tags, types))
            {
                if (drawing.IsVisibleAtZoom(zoom))
                {
                    items.Add(new Item
                    {
                        Drawing = drawing,
                        Kind = drawing.FeatureType,
                        Tags = tags,
                        Points = drawing.FeatureType == FeatureType.Area ? null : points,
                        Rings = drawing.FeatureType == FeatureType.Area ? rings : null,
                        Anchor = anchor,
                    });
                }
            }
        }

        private PointF2Array ProjectWay(OsmWay way, IMapProjection projection)
        {
            List<PointF2> projected = new List<PointF2>(way.NodesCount);
            foreach (long nodeId in way.Nodes)
            {
                if (this.osmData.HasNode(nodeId))
                {
                    OsmNode node = this.osmData.GetNode(nodeId);
                    projected.Add(projection.Project(new PointD2(node.X, node.Y)));
                }
            }

            if (projected.Count < 2)
            {
                return null;
            }

            PointF2Array points = new PointF2Array(projected.Count);
            for (int i = 0; i < projected.Count; i++)
            {
                points.SetPoint(i, projected[i]);
            }

            return points;
        }

        private static Bounds2 PointsBounds(IPointF2List points)
        {
            Bounds2 bounds = new Bounds2();
            for (int i = 0; i < points.PointsCount; i++)
            {
                bounds.ExtendToCover(points.GetX(i), points.GetY(i));
            }

            return bounds;
        }

        private class Item
        {
            public FeatureDrawing Drawing { get; set; }

            public FeatureType Kind { get; set; }

            public Tag[] Tags { get; set; }

            public IPointF2List Points { get; set; }

            public IList<IPointF2List> Rings { get; set; }

            public PointF Anchor { get; set; }
        }

        private class TextLabel : ILabel, ILabelPlacement
        {
            private readonly Bounds2 box;

            public TextLabel(object mapElement, string text, PaintStyling style, PointF at, float angle, float maxWidth, Bounds2 box)
            {
                this.MapElement = mapElement;
                this.Text = text;
                this.Style = style;
                this.At = at;
                this.Angle = angle;
                this.MaxWidth = maxWidth;
                this.box = box;
            }

            public object MapElement { get; private set; }

            public string Text { get; private set; }

            public PaintStyling Style { get; private set; }

            public PointF At { get; private set; }

            public float Angle { get; private set; }

            public float MaxWidth { get; private set; }

            public int PlacementId { get; set; }

            public ILabel Label
            {
                get { return this; }
            }

            public IEnumerable<Bounds2> Mbrs
            {
                get { yield return this.box; }
            }

            public IEnumerable<ILabelPlacement> ListPlacementCandidates()
            {
                yield return this;
            }
        }
    }
}
