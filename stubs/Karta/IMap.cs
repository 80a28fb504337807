// Stand-in for the missing Karta map engine: the map (layers, projection, default ruleset, decoration).
using System;
using System.Collections.Generic;
using Brejc.MapProjections;
using Brejc.SpatialReferencing;
using Karta.MapPainting;
using Karta.RenderingRules;

namespace Karta
{
    public interface IMap : IDisposable
    {
        event EventHandler<MapDataLayerEventArgs> LayerAdded;

        event EventHandler<MapDataLayerEventArgs> LayerRemoved;

        event EventHandler<MapDataLayerEventArgs> LayerUpdated;

        event EventHandler MapProjectionChanged;

        IMapProjectionSystem MapProjection { get; set; }

        int Srid { get; }

        IRenderingRuleset DefaultRuleset { get; set; }

        MapDecorationLayer MapDecoration { get; }

        IList<MapWorkflowInstruction> WorkflowInstructions { get; }

        bool PaintingSuspended { get; set; }

        bool IsEmpty { get; }

        int LayersCount { get; }

        string AttributionText { get; }

        void AddLayer(IMapDataLayer layer);

        void RemoveLayer(IMapDataLayer layer);

        void Clear();

        IMap CreateCopy();

        IEnumerable<IMapDataLayer> EnumerateLayers(Predicate<IMapDataLayer> filter);

        IMapDataLayer FindLayer(Predicate<IMapDataLayer> filter);

        IMapDataLayer GetUserLayerByIndex(int index);

        int GetIndexOfUserLayer(IMapDataLayer layer);

        bool HasWebLayers(bool onlyVisible);

        ITouchableMapElement FindMapElementRepresentingObject(object obj);

        void SetSrs(ISpatialReferenceSystem srs);
    }

    public class MapDataLayerEventArgs : EventArgs
    {
        public MapDataLayerEventArgs(IMapDataLayer layer)
        {
            this.Layer = layer;
        }

        public IMapDataLayer Layer { get; private set; }
    }

    public class MapPosition
    {
        public MapPosition(double x, double y, double zoom)
        {
            this.X = x;
            this.Y = y;
            this.Zoom = zoom;
        }

        public double X { get; private set; }

        public double Y { get; private set; }

        public double Zoom { get; private set; }
    }

    public interface IMapDisplay
    {
        void RefreshDisplay();

        void SetMapPainter(string graphicsEngine);

        bool Focus();
    }
}
