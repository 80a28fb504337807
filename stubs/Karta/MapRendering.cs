// Stand-in for the missing Karta renderer: the rendering context, painting slots and rendering settings.
using System;
using System.Collections.Generic;
using Brejc.Cartography;
using Brejc.Cartography.AutoLabelPlacement;
using Brejc.MapProjections;
using Brejc.OsmLibrary.Properties;
using Karta.Painting;

namespace Karta
{
    public enum Alignment
    {
        Near = 0,
        Center = 1,
        Far = 2,
    }

    [Flags]
    public enum MapRenderingOptions
    {
        None = 0,
        HighSpeed = 1,
    }

    public class MapRenderingSettings
    {
        public MapRenderingSettings()
        {
            this.PolygonSimplificationTolerance = 0.5f;
        }

        public MapRenderingOptions Options { get; set; }

        public float PolygonSimplificationTolerance { get; set; }
    }

    public interface IMapRenderingContext : IZoomValueEvaluationContext
    {
        MapRenderingSettings MapRenderingSettings { get; }

        int PaintEventId { get; }

        MapPaintingSlot CurrentSlot { get; }

        IMapProjectionSystem MapProjection { get; }

        IMapViewport Viewport { get; }

        IPainter Painter { get; }

        int MaxDegreeOfParallelism { get; }
    }

    public interface IPaintableMapElement
    {
        int OwnerLayerId { get; }

        void Paint(IMapRenderingContext context);

        void CollectLabels(LabelPlacementProblem labels, IMapRenderingContext context);

        void PaintLabels(LabelPlacementSolution labels, IMapRenderingContext context);

        IPaintableMapElement CloneElementForRendering();
    }

    public interface IMapPaintingSlotsRegistry
    {
        void RegisterSlot(string name, IPaintableMapElement element, int paintingCycle, int layer, bool preparationPhase, int orderId);
    }

    public class MapPaintingSlot
    {
        public MapPaintingSlot(string name, IPaintableMapElement element, int paintingCycle, int layer, bool preparationPhase, int orderId)
        {
            this.Name = name;
            this.Element = element;
            this.PaintingCycle = paintingCycle;
            this.Layer = layer;
            this.PreparationPhase = preparationPhase;
            this.OrderId = orderId;
        }

        public string Name { get; private set; }

        public IPaintableMapElement Element { get; private set; }

        public int PaintingCycle { get; private set; }

        public int Layer { get; private set; }

        public bool PreparationPhase { get; private set; }

        public int OrderId { get; private set; }
    }
}
