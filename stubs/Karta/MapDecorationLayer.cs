// Stand-in for the missing Karta map engine: the system layer that paints map-wide decorations (background, custom Python slots).
using System;
using System.Collections.Generic;
using Brejc.Common.Tasks;
using Brejc.Geometry;
using Karta.RenderingRules;

namespace Karta
{
    public class MapDecorationLayer : MapDataLayerBase
    {
        private readonly Dictionary<string, MapPaintingSlot> customSlots = new Dictionary<string, MapPaintingSlot>();
        private readonly RenderingProperties renderingProperties = new RenderingProperties();

        public bool IgnoreRules { get; set; }

        public RenderingProperties RenderingProperties
        {
            get { return this.renderingProperties; }
        }

        public override BoundingBox BoundingBox
        {
            get { return null; }
        }

        public override string Description
        {
            get { return "map decoration"; }
        }

        public override bool IsSystem
        {
            get { return true; }
        }

        public override bool IsReloadable
        {
            get { return false; }
        }

        public override bool UsesWeb
        {
            get { return false; }
        }

        public void AddCustomPaintingSlot(MapPaintingSlot slot)
        {
            lock (this.customSlots)
            {
                this.customSlots[slot.Name] = slot;
            }

            this.InvokeMapDataLayerUpdated();
        }

        public void RemoveCustomPaintingSlot(string name)
        {
            lock (this.customSlots)
            {
                this.customSlots.Remove(name);
            }

            this.InvokeMapDataLayerUpdated();
        }

        public override void Reload(ITaskExecutionContext taskExecutionContext)
        {
            throw new NotSupportedException();
        }

        public override void RegisterPaintingSlots(IMapPaintingSlotsRegistry mapPaintingSlotsRegistry)
        {
            lock (this.customSlots)
            {
                foreach (MapPaintingSlot slot in this.customSlots.Values)
                {
                    mapPaintingSlotsRegistry.RegisterSlot(slot.Name, slot.Element, slot.PaintingCycle, slot.Layer, slot.PreparationPhase, slot.OrderId);
                }
            }
        }

        public override IMapDataLayer CloneLayer()
        {
            MapDecorationLayer clone = new MapDecorationLayer();
            clone.LayerId = this.LayerId;
            clone.IgnoreRules = this.IgnoreRules;
            clone.renderingProperties.CopyFrom(this.renderingProperties);
            lock (this.customSlots)
            {
                foreach (var pair in this.customSlots)
                {
                    clone.customSlots.Add(pair.Key, pair.Value);
                }
            }

            return clone;
        }
    }
}
