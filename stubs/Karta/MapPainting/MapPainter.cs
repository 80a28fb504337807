// Stand-in for the missing Karta renderer: paints a map's layers slot by slot (by painting cycle), then their labels.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Brejc.Cartography;
using Brejc.Cartography.AutoLabelPlacement;
using Brejc.Common.Tasks;
using Brejc.MapProjections;
using Karta.Painting;
using Karta.Painting.DocPainting;
using Karta.Painting.Gdi;
using Karta.RenderingRules;

namespace Karta.MapPainting
{
    public class MapPainter : IMapPainter
    {
        private static int paintEventCounter;

        public void PaintMap(IMap map, IPainter painter, ITaskExecutionContext taskExecutionContext, MapRenderingSettings settings)
        {
            IMapProjectionSystem projection = map.MapProjection;
            MapRenderingContext context = new MapRenderingContext(projection, painter, settings ?? new MapRenderingSettings(), ++paintEventCounter);
            IMapPaintDocPainter docPainter = painter as IMapPaintDocPainter;
            if (docPainter != null)
            {
                docPainter.Document.X = projection.Viewport.X;
                docPainter.Document.Y = projection.Viewport.Y;
                docPainter.Document.Width = projection.Viewport.LogicalWidth;
                docPainter.Document.Height = projection.Viewport.LogicalHeight;
            }

            painter.Clear(FindBackgroundColor(map, context.CurrentZoom));

            SlotsRegistry registry = new SlotsRegistry();
            foreach (IMapDataLayer layer in map.EnumerateLayers(x => x.IsVisible).ToList())
            {
                layer.RegisterPaintingSlots(registry);
            }

            List<MapPaintingSlot> slots = registry.SortedSlots();
            IList<MapWorkflowInstruction> instructions = map.WorkflowInstructions;
            if (instructions == null || instructions.Count == 0)
            {
                PaintCycles(slots, context, int.MinValue, int.MaxValue);
                PaintLabels(slots, context, int.MinValue, int.MaxValue);
                return;
            }

            GdiPainter gdiPainter = painter as GdiPainter;
            foreach (MapWorkflowInstruction instruction in instructions)
            {
                if (instruction.SourceBufferName != null)
                {
                    if (gdiPainter != null)
                    {
                        gdiPainter.SwitchTarget(instruction.DestinationBufferName);
                        gdiPainter.PaintBuffer(instruction.SourceBufferName);
                        gdiPainter.SwitchTarget(null);
                    }

                    continue;
                }

                if (gdiPainter != null && instruction.DestinationBufferName != null)
                {
                    gdiPainter.SwitchTarget(instruction.DestinationBufferName);
                }

                if (instruction.Labels)
                {
                    PaintLabels(slots, context, instruction.MinCycle, instruction.MaxCycle);
                }
                else
                {
                    PaintCycles(slots, context, instruction.MinCycle, instruction.MaxCycle);
                }

                if (gdiPainter != null && instruction.DestinationBufferName != null)
                {
                    gdiPainter.SwitchTarget(null);
                }
            }
        }

        // The map background: the decoration's colour (set from Python), else the ruleset's map-background-color, else white.
        public static Color FindBackgroundColor(IMap map, double zoom)
        {
            Color color = Color.White;
            if (map.DefaultRuleset != null)
            {
                color = ToColor(map.DefaultRuleset.Properties.Get("map-background-color"), zoom, color);
                color = ToOpacity(map.DefaultRuleset.Properties.Get("map-background-opacity"), zoom, color);
            }

            if (map.MapDecoration != null)
            {
                color = ToColor(map.MapDecoration.RenderingProperties.Get("map-background-color"), zoom, color);
                color = ToOpacity(map.MapDecoration.RenderingProperties.Get("map-background-opacity"), zoom, color);
            }

            return color;
        }

        private static Color ToColor(object value, double zoom, Color defaultColor)
        {
            if (value is Color)
            {
                return (Color)value;
            }

            if (value is int)
            {
                int argb = (int)value;
                return Color.FromArgb((argb >> 24) & 0xFF, Color.FromArgb(argb));
            }

            if (value is RenderingPropertyValue)
            {
                return ((RenderingPropertyValue)value).GetColor(zoom);
            }

            Color color;
            if (value != null && RenderingPropertyValue.TryParseColor(value.ToString(), out color))
            {
                return color;
            }

            return defaultColor;
        }

        private static Color ToOpacity(object value, double zoom, Color color)
        {
            if (value == null)
            {
                return color;
            }

            double opacity;
            if (value is RenderingPropertyValue)
            {
                opacity = ((RenderingPropertyValue)value).GetNumber(zoom, 1);
            }
            else if (value is Brejc.OsmLibrary.Properties.NumericZoomableValue)
            {
                opacity = ((Brejc.OsmLibrary.Properties.NumericZoomableValue)value).CalculateValue(zoom);
            }
            else if (!RenderingPropertyValue.TryParseNumber(value.ToString(), out opacity))
            {
                return color;
            }

            return Color.FromArgb((int)(Math.Max(0, Math.Min(1, opacity)) * 255), color);
        }

        private static void PaintCycles(IList<MapPaintingSlot> slots, MapRenderingContext context, int minCycle, int maxCycle)
        {
            foreach (MapPaintingSlot slot in slots)
            {
                if (slot.PaintingCycle >= minCycle && slot.PaintingCycle < maxCycle)
                {
                    context.CurrentSlot = slot;
                    slot.Element.Paint(context);
                }
            }
        }

        private static void PaintLabels(IList<MapPaintingSlot> slots, MapRenderingContext context, int minCycle, int maxCycle)
        {
            List<MapPaintingSlot> labelled = slots.Where(x => !x.PreparationPhase && x.PaintingCycle >= minCycle && x.PaintingCycle < maxCycle).ToList();
            LabelPlacementProblem problem = new LabelPlacementProblem();
            foreach (MapPaintingSlot slot in labelled)
            {
                context.CurrentSlot = slot;
                slot.Element.CollectLabels(problem, context);
            }

            LabelPlacementSolution solution = problem.Solve();
            foreach (MapPaintingSlot slot in labelled)
            {
                context.CurrentSlot = slot;
                slot.Element.PaintLabels(solution, context);
            }
        }

        private class SlotsRegistry : IMapPaintingSlotsRegistry
        {
            private readonly List<MapPaintingSlot> slots = new List<MapPaintingSlot>();

            public void RegisterSlot(string name, IPaintableMapElement element, int paintingCycle, int layer, bool preparationPhase, int orderId)
            {
                this.slots.Add(new MapPaintingSlot(name, element, paintingCycle, layer, preparationPhase, orderId));
            }

            // Preparation slots first, then by cycle, layer and order id; registration order breaks ties.
            public List<MapPaintingSlot> SortedSlots()
            {
                return this.slots
                    .Select((slot, index) => new { slot, index })
                    .OrderBy(x => x.slot.PreparationPhase ? 0 : 1)
                    .ThenBy(x => x.slot.PaintingCycle)
                    .ThenBy(x => x.slot.Layer)
                    .ThenBy(x => x.slot.OrderId)
                    .ThenBy(x => x.index)
                    .Select(x => x.slot)
                    .ToList();
            }
        }
    }

    public class MapRenderingContext : IMapRenderingContext
    {
        private readonly IMapProjectionSystem mapProjection;
        private readonly IPainter painter;
        private readonly MapRenderingSettings settings;
        private readonly int paintEventId;
        private readonly double currentZoom;
        private double referenceValue;

        public MapRenderingContext(IMapProjectionSystem mapProjection, IPainter painter, MapRenderingSettings settings, int paintEventId)
        {
            this.mapProjection = mapProjection;
            this.painter = painter;
            this.settings = settings;
            this.paintEventId = paintEventId;
            this.currentZoom = mapProjection.Observer.GetZoom();
        }

        public MapRenderingSettings MapRenderingSettings
        {
            get { return this.settings; }
        }

        public int PaintEventId
        {
            get { return this.paintEventId; }
        }

        public MapPaintingSlot CurrentSlot { get; set; }

        public double CurrentZoom
        {
            get { return this.currentZoom; }
        }

        public double ReferenceValue
        {
            get { return this.referenceValue; }
        }

        public IMapProjectionSystem MapProjection
        {
            get { return this.mapProjection; }
        }

        public IMapViewport Viewport
        {
            get { return this.mapProjection.Viewport; }
        }

        public IPainter Painter
        {
            get { return this.painter; }
        }

        public int MaxDegreeOfParallelism
        {
            get { return Environment.ProcessorCount; }
        }

        public void SetReferenceValue(double value)
        {
            this.referenceValue = value;
        }
    }
}
