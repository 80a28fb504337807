/*
 * Keeps a dockable list of the main map's non-system data layers in step with the map, and turns
 * the user's actions in that list into map changes. Map events (LayerAdded, LayerRemoved,
 * LayerUpdated) and file Saved events update the private sourcesShown list and post matching row
 * changes to the view. View events go the other way: checking, removing and zooming become script
 * commands run through the script executor, and a selection change is published as an
 * ObjectsSelectedEvent. Row positions are zero-based, while the map's user-layer index starts at
 * 1, so every lookup converts between the two.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Karta.MapControlling;
using Brejc.Common.Events;
using Karta.Commands;
using Brejc.Common.Commands;
using Maperitive.Commands;
using Deska.Mvp;
using Deska.Scripting;
using Deska.EventHandling;
using Brejc.Geometry;
using Karta;
using Brejc.SpatialReferencing;
using Deska.Infrastructure;
using Karta.Elements.Analysis;
using Brejc.Common.Misc;
using System.Globalization;
using System.Windows.Forms;
using System.Collections;

namespace Maperitive.Gui.Presenters
{
    public class MapSourcesPresenter : DockablePresenterBase<Gui.Views.IMapSourcesView>
    {
        private readonly IMap map;
        private readonly IScriptExecutor scriptExecutor;
        private readonly IEventAggregator eventAggregator;
        private readonly ISrsTransformationService srsTransformationService;
        private readonly ICommandFactory commandFactory;

        private ISyncContext syncContext;
        /// <summary>
        /// Holds the non-system layers in the order of the view's rows, so a row position from the
        /// view indexes it directly; position i holds the layer whose user-layer index in the map
        /// is i + 1.
        /// </summary>
        private List<IMapDataLayer> sourcesShown;
        /// <summary>
        /// Every posted view update goes through this latch, and the check and selection handlers
        /// do nothing while it is open.
        /// </summary>
        private Latch latch = new Latch();

        
        public MapSourcesPresenter(Gui.Views.IMapSourcesView view, ISyncContext syncContext, IMainMapContext mainMapContext, IScriptExecutor scriptExecutor,
            IEventAggregator eventAggregator, ISrsTransformationService srsTransformationService, ICommandFactory commandFactory)
            : base(view)
        { 
            // The view's selection, check, remove and zoom events are routed to the handlers
            // below, which turn them into script commands or messages.
            view.MapSourceSelected += new EventHandler(OnMapSourceSelected);
            view.MapSourceChecked += new GenericEventHandler<int, bool>(OnMapSourceChecked);
            view.MapSourceRemoveButtonClicked += new EventHandler(OnMapSourceRemoveButtonClicked);
            view.MapSourceZoomBoundsButtonClicked += new EventHandler(OnMapSourceZoomBoundsButtonClicked);

            this.map = mainMapContext.MainMap;
            this.scriptExecutor = scriptExecutor;
            this.eventAggregator = eventAggregator;
            this.srsTransformationService = srsTransformationService;
            this.commandFactory = commandFactory;
            this.syncContext = syncContext;
            
            // These map events keep sourcesShown and the view's rows matching the map's user
            // layers.
            this.map.LayerAdded += new EventHandler<MapDataLayerEventArgs>(MapLayerAdded);
            this.map.LayerRemoved += new EventHandler<MapDataLayerEventArgs>(MapLayerRemoved);
            this.map.LayerUpdated += new EventHandler<MapDataLayerEventArgs>(MapLayerUpdated);
        }

        protected override void AfterBuild()
        {
            base.AfterBuild();

            // Both buttons start off and are only turned on by OnMapSourceSelected once a
            // selection exists.
            base.View.RemoveButtonEnabled = false;
            base.View.ZoomBoundsButtonEnabled = false;

            BuildInitialSourcesList();
        }

        private void BuildInitialSourcesList()
        {
            this.latch.Post(this.syncContext, () =>
            {
                // System layers never appear in the list, so the list's positions line up with
                // user-layer indexes minus one.
                this.sourcesShown = new List<IMapDataLayer>(this.map.EnumerateLayers(x => ! x.IsSystem));

                foreach (IMapDataLayer mapDataLayer in this.sourcesShown)
                {
                    // Only layers already in the map at build time are subscribed here; layers
                    // added later are subscribed in MapLayerAdded.
                    SubscribeToSavedEvent(mapDataLayer);
                }

                base.View.ShowMapSources(this.sourcesShown);
                base.View.ClearSelection();
            });
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1800:DoNotCastUnnecessarily")]
        private void SubscribeToSavedEvent(IMapDataLayer mapDataLayer)
        {
            if (mapDataLayer is IFileBased)
            {
                ((IFileBased)mapDataLayer).Saved += new EventHandler<FileBasedSavedEventArgs>(OnMapSourceSaved);
            }
        }

        private void OnMapSourceSaved(object sender, FileBasedSavedEventArgs e)
        {
            // The cast holds because Saved is only subscribed on objects that are map data layers.
            IMapDataLayer mapDataLayer = (IMapDataLayer)e.FileBased;
            this.RefreshMapSource(mapDataLayer);
        }

        private void OnMapSourceChecked(object sender, EventArgs<int, bool> e)
        {
            if (this.latch.IsOpen)
            {
                return;
            }

            // Example: a check on the second row (Value1 = 1) takes sourcesShown[1], whose map
            // index is 2, and runs "set-source index=2 visible=True".
            IMapDataLayer mapDataLayer = this.sourcesShown[e.Value1];
            int index = this.map.GetIndexOfUserLayer(mapDataLayer);
            // The invariant culture keeps the index digits the same whatever the user's locale is.
            string command = string.Format(CultureInfo.InvariantCulture, "{0} index={1} visible={2}", "set-source", index, e.Value2);
            this.scriptExecutor.ExecuteCommand(command);
        }

        private void OnMapSourceSelected(object sender, EventArgs e)
        {
            if (this.latch.IsOpen)
            {
                return;
            }

            // Run hands back the view's current selection, so the loop below works on a list
            // instead of calling the view repeatedly.
            IList<IMapDataLayer> selectedSources = this.syncContext.Run<IList<IMapDataLayer>>(() => this.View.ListSelectedSources());

            bool hasRemovableSources = false;
            bool hasAnySources = false;
            bool? hasCheckedSources = null;
            bool? hasUncheckedSources = null;

            foreach (IMapDataLayer mapDataLayer in selectedSources)
            {
                hasAnySources = true;
                // Only non-system layers can be removed, so a selection made up only of system
                // layers leaves the Remove button off.
                if (! mapDataLayer.IsSystem)
                {
                    hasRemovableSources = true;
                }
                if (hasCheckedSources == null && this.map.GetIndexOfUserLayer(mapDataLayer) > 1)
                {
                    hasCheckedSources = true;
                }
                if (hasUncheckedSources == null && this.map.GetIndexOfUserLayer(mapDataLayer) < this.map.LayersCount)
                {
                    hasUncheckedSources = true;
                }
            }

            // The selection is published even when it is empty, so listeners also learn that it
            // has been cleared.
            this.eventAggregator.SendMessage<ObjectsSelectedEvent>(new ObjectsSelectedEvent(selectedSources));

            // The button states are posted through the sync context rather than set directly here.
            syncContext.Post(delegate()
            {
                base.View.RemoveButtonEnabled = hasRemovableSources;
                base.View.ZoomBoundsButtonEnabled = hasAnySources;
            });
        }

        private void OnMapSourceRemoveButtonClicked(object sender, EventArgs e)
        {
            // One remove-source command runs for each selected non-system layer; system layers in
            // the selection are skipped.
            foreach (IMapDataLayer selectedItem in this.syncContext.Run<IList<IMapDataLayer>>(() => this.View.ListSelectedSources()))
            {
                if (! selectedItem.IsSystem)
                {
                    // The index is looked up just before each command rather than all at once
                    // before the loop.
                    string command = string.Format(CultureInfo.InvariantCulture, "{0} index={1}", "remove-source", this.map.GetIndexOfUserLayer(selectedItem));
                    this.scriptExecutor.ExecuteCommand(command);
                }
            }
        }

        /// <summary>
        /// Zooms the map view so that all selected sources are visible.
        /// </summary>
        private void OnMapSourceZoomBoundsButtonClicked(object sender, EventArgs e)
        {
            // Stays null until a selected layer has a set bounding box; if none does, no zoom
            // command runs.
            Bounds2 zoomBounds = null;

            foreach (IMapDataLayer selectedItem in this.syncContext.Run<IList<IMapDataLayer>>(() => this.View.ListSelectedSources()))
            {
                if (selectedItem.BoundingBox != null && selectedItem.BoundingBox.IsSet)
                {
                    // Each box is moved into the map's spatial reference before merging, so boxes
                    // from layers in different reference systems can be combined.
                    var itemBbox = this.srsTransformationService.TransformBbox(selectedItem.BoundingBox, this.map.Srid);
                    if (zoomBounds != null)
                    {
                        zoomBounds.ExtendWith(itemBbox.Bounds);
                    }
                    else
                    {
                        // The first usable box starts the total, and every later box is merged
                        // into it with ExtendWith.
                        zoomBounds = itemBbox.Bounds;
                    }
                }
            }

            if (zoomBounds != null)
            {
                // The command comes from the command factory inside a lease, and the using block
                // ends that lease after the command has run.
                using (FactoryLease<ZoomBoundsCommand> zoomCmdLease = new FactoryLease<ZoomBoundsCommand>(this.commandFactory.CreateZoomBoundsCommand(), this.commandFactory))
                {
                    zoomCmdLease.Obj.Bounds = new RectangularGeometryBounds(this.map.Srid, zoomBounds);
                    this.scriptExecutor.ExecuteCommand(zoomCmdLease.Obj);
                }
            }
        }
        
        // Map events
        private void MapLayerAdded(object sender, MapDataLayerEventArgs e)
        {
            IMapDataLayer layerAdded = e.Layer;

            // System layers get no row and no Saved subscription.
            if (layerAdded.IsSystem)
            {
                return;
            }

            SubscribeToSavedEvent(layerAdded);

            // Example: a layer that becomes user layer 3 is inserted at list position 2, which is
            // also the row it takes in the view.
            int layerIndex = this.map.GetIndexOfUserLayer(layerAdded) - 1; // Index of the first map layer is 1, but our list counts from zero
            this.sourcesShown.Insert(layerIndex, layerAdded);

            // layerIndex is worked out before the post, so the view inserts at the position
            // computed when the event arrived.
            this.latch.Post(this.syncContext, () =>
                {
                    base.View.AddMapSource(layerAdded, layerIndex);
                });
        }

        private void MapLayerRemoved(object sender, MapDataLayerEventArgs e)
        {
            IMapDataLayer layerRemoved = e.Layer;

            // Saved is detached before the system check, so the handler from SubscribeToSavedEvent
            // is removed from every file-based layer that leaves the map.
            if (layerRemoved is IFileBased)
            {
                ((IFileBased)layerRemoved).Saved -= new EventHandler<FileBasedSavedEventArgs>(OnMapSourceSaved);
            }

            if (layerRemoved.IsSystem)
            {
                return;
            }
            
            // The position comes from sourcesShown and not from the map, because the map no longer
            // holds the removed layer; a layer missing from the list gives -1, and RemoveAt then
            // throws.
            int layerIndex = this.sourcesShown.FindIndex(x => x == layerRemoved);
            this.sourcesShown.RemoveAt(layerIndex);

            // The row position is captured before posting and matches the entry just removed from
            // sourcesShown.
            this.latch.Post(this.syncContext, () =>
                {
                    this.View.RemoveMapSource(layerIndex);
                });
        }

        private void MapLayerUpdated(object sender, MapDataLayerEventArgs e)
        {
            IMapDataLayer mapDataLayer = e.Layer;

            if (mapDataLayer.IsSystem)
            {
                return;
            }
            
            this.RefreshMapSource(mapDataLayer);
        }

        private void RefreshMapSource(IMapDataLayer layer)
        {
            // Both Saved and LayerUpdated lead here, so saving a file-based layer refreshes its
            // row the same way a map update does.
            this.latch.Post(this.syncContext, () =>
            {
                try
                {
                    // The index is read when the posted work runs, not when the refresh was
                    // requested, so it follows any reordering in between.
                    int layerIndex = this.map.GetIndexOfUserLayer(layer) - 1;
                    base.View.RefreshMapSource(layer, layerIndex);
                }
                catch (KeyNotFoundException)
                {
                }
            });
        }
    }
}
