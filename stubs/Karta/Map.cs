// Stand-in for the missing Karta map engine: the map (its layers in order, the Web Mercator projection, default ruleset, decoration).
using System;
using System.Collections.Generic;
using System.Linq;
using Brejc.Cartography;
using Brejc.Geometry;
using Brejc.MapProjections;
using Brejc.SpatialReferencing;
using Karta.DataSources;
using Karta.Elements;
using Karta.MapPainting;
using Karta.MapProjections.WebMercator;
using Karta.RenderingRules;
using Karta.Scripting.Parameters;

namespace Karta
{
    public class Map : IMap
    {
        private readonly List<IMapDataLayer> layers = new List<IMapDataLayer>();
        private readonly List<MapWorkflowInstruction> workflowInstructions = new List<MapWorkflowInstruction>();
        private readonly MapDecorationLayer mapDecoration;
        private IMapProjectionSystem mapProjection;
        private IRenderingRuleset defaultRuleset;
        private bool paintingSuspended;

        public Map(IMapViewport viewport)
            : this(new WebMercatorProjection(viewport), new MapDecorationLayer())
        {
            this.AddLayer(new HighlightLayer());
        }

        private Map(IMapProjectionSystem mapProjection, MapDecorationLayer mapDecoration)
        {
            this.mapDecoration = mapDecoration;
            this.layers.Add(mapDecoration);
            mapDecoration.MapDataLayerUpdated += this.OnLayerUpdated;
            this.MapProjection = mapProjection;
        }

        public event EventHandler<MapDataLayerEventArgs> LayerAdded;

        public event EventHandler<MapDataLayerEventArgs> LayerRemoved;

        public event EventHandler<MapDataLayerEventArgs> LayerUpdated;

        public event EventHandler MapProjectionChanged;

        /// <summary>
        /// Raised when the map should be painted again (layers, rules, view or painting suspension changed).
        /// </summary>
        public event EventHandler MapChanged;

        public IMapProjectionSystem MapProjection
        {
            get
            {
                return this.mapProjection;
            }

            set
            {
                if (this.mapProjection != null)
                {
                    this.mapProjection.MapProjectionParametersChanged -= this.OnMapProjectionParametersChanged;
                }

                this.mapProjection = value;
                this.mapProjection.MapProjectionParametersChanged += this.OnMapProjectionParametersChanged;
                this.OnMapProjectionParametersChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// The SRID of the map coordinates (WGS84 longitude/latitude); the projection shows them in its own SRID.
        /// </summary>
        public int Srid
        {
            get { return 4326; }
        }

        public IRenderingRuleset DefaultRuleset
        {
            get
            {
                return this.defaultRuleset;
            }

            set
            {
                this.defaultRuleset = value;
                this.RaiseMapChanged();
            }
        }

        public MapDecorationLayer MapDecoration
        {
            get { return this.mapDecoration; }
        }

        public IList<MapWorkflowInstruction> WorkflowInstructions
        {
            get { return this.workflowInstructions; }
        }

        public bool PaintingSuspended
        {
            get
            {
                return this.paintingSuspended;
            }

            set
            {
                this.paintingSuspended = value;
                this.RaiseMapChanged();
            }
        }

        public bool IsEmpty
        {
            get { return this.LayersCount == 0; }
        }

        public int LayersCount
        {
            get { return this.UserLayers().Count; }
        }

        public string AttributionText
        {
            get
            {
                var texts = this.EnumerateLayers(x => x.IsVisible && !string.IsNullOrEmpty(x.AttributionText))
                    .Select(x => x.AttributionText).Distinct().ToArray();
                return texts.Length == 0 ? null : string.Join(", ", texts);
            }
        }

        public void AddLayer(IMapDataLayer layer)
        {
            lock (this.layers)
            {
                this.layers.Add(layer);
            }

            MapDataLayerBase layerBase = layer as MapDataLayerBase;
            if (layerBase != null)
            {
                layerBase.MapDataLayerUpdated += this.OnLayerUpdated;
            }

            Raise(this.LayerAdded, layer);
            this.RaiseMapChanged();
        }

        public void RemoveLayer(IMapDataLayer layer)
        {
            lock (this.layers)
            {
                this.layers.Remove(layer);
            }

            MapDataLayerBase layerBase = layer as MapDataLayerBase;
            if (layerBase != null)
            {
                layerBase.MapDataLayerUpdated -= this.OnLayerUpdated;
            }

            Raise(this.LayerRemoved, layer);
            this.RaiseMapChanged();
        }

        public void Clear()
        {
            foreach (IMapDataLayer layer in this.UserLayers())
            {
                this.RemoveLayer(layer);
                layer.Dispose();
            }
        }

        public IMap CreateCopy()
        {
            Map copy = new Map(this.mapProjection, (MapDecorationLayer)this.mapDecoration.CloneLayer());
            copy.defaultRuleset = this.defaultRuleset;
            copy.workflowInstructions.AddRange(this.workflowInstructions);
            foreach (IMapDataLayer layer in this.EnumerateLayers(x => x != this.mapDecoration))
            {
                copy.layers.Add(layer.CloneLayer());
            }

            return copy;
        }

        public IEnumerable<IMapDataLayer> EnumerateLayers(Predicate<IMapDataLayer> filter)
        {
            lock (this.layers)
            {
                return this.layers.Where(x => filter(x)).ToList();
            }
        }

        public IMapDataLayer FindLayer(Predicate<IMapDataLayer> filter)
        {
            return this.EnumerateLayers(filter).FirstOrDefault();
        }

        public IMapDataLayer GetUserLayerByIndex(int index)
        {
            IList<IMapDataLayer> userLayers = this.UserLayers();
            if (index < 1 || index > userLayers.Count)
            {
                throw new KeyNotFoundException("There is no map source with index " + index);
            }

            return userLayers[index - 1];
        }

        public int GetIndexOfUserLayer(IMapDataLayer layer)
        {
            int index = this.UserLayers().IndexOf(layer);
            if (index < 0)
            {
                throw new KeyNotFoundException("The layer is not on the map");
            }

            return index + 1;
        }

        public bool HasWebLayers(bool onlyVisible)
        {
            return this.FindLayer(x => x.UsesWeb && (x.IsVisible || !onlyVisible)) != null;
        }

        // The element that stands for the geometry bounds (their scripting parameter) or for printing bounds; null for other objects.
        public ITouchableMapElement FindMapElementRepresentingObject(object obj)
        {
            GeometryBoundsScriptingParameter geometryBounds = obj as GeometryBoundsScriptingParameter;
            if (geometryBounds != null)
            {
                return new BoundsMapElement(geometryBounds.FetchGeometryBounds);
            }

            WebMercatorPrintingBounds printingBounds = obj as WebMercatorPrintingBounds;
            if (printingBounds != null)
            {
                return new BoundsMapElement(() => new RectangularGeometryBounds(this.Srid, printingBounds.LonLatArea));
            }

            return null;
        }

        public void SetSrs(ISpatialReferenceSystem srs)
        {
            if (srs.Srid != this.mapProjection.MapSrid)
            {
                throw new NotSupportedException("The map can only be shown in the Web Mercator projection (SRID 3857)");
            }
        }

        public void Dispose()
        {
            foreach (IMapDataLayer layer in this.EnumerateLayers(x => true))
            {
                layer.Dispose();
            }
        }

        private IList<IMapDataLayer> UserLayers()
        {
            lock (this.layers)
            {
                return this.layers.Where(x => !x.IsSystem).ToList();
            }
        }

        private void OnLayerUpdated(object sender, MapDataLayerEventArgs e)
        {
            Raise(this.LayerUpdated, e.Layer);
            this.RaiseMapChanged();
        }

        private void OnMapProjectionParametersChanged(object sender, EventArgs e)
        {
            if (this.MapProjectionChanged != null)
            {
                this.MapProjectionChanged(this, EventArgs.Empty);
            }

            this.RaiseMapChanged();
        }

        private void RaiseMapChanged()
        {
            if (this.MapChanged != null && !this.paintingSuspended)
            {
                this.MapChanged(this, EventArgs.Empty);
            }
        }

        private void Raise(EventHandler<MapDataLayerEventArgs> handler, IMapDataLayer layer)
        {
            if (handler != null)
            {
                handler(this, new MapDataLayerEventArgs(layer));
            }
        }
    }
}
