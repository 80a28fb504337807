// Stand-in for the missing Karta map engine: the system layer that highlights the feature a search found.
using System;
using Brejc.Cartography.AutoLabelPlacement;
using Brejc.Common.Tasks;
using Brejc.Geometry;
using Brejc.OsmLibrary.Features;

namespace Karta.DataSources
{
    public class HighlightLayer : MapDataLayerBase
    {
        private FeatureQueryResults highlightedFeature;

        public FeatureQueryResults HighlightedFeature
        {
            get
            {
                return this.highlightedFeature;
            }

            set
            {
                this.highlightedFeature = value;
                this.InvokeMapDataLayerUpdated();
            }
        }

        public override BoundingBox BoundingBox
        {
            get { return null; }
        }

        public override string Description
        {
            get { return "highlight"; }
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

        public override void Reload(ITaskExecutionContext taskExecutionContext)
        {
            throw new NotSupportedException();
        }

        public override void RegisterPaintingSlots(IMapPaintingSlotsRegistry mapPaintingSlotsRegistry)
        {
        }

        public override IMapDataLayer CloneLayer()
        {
            HighlightLayer clone = new HighlightLayer();
            clone.LayerId = this.LayerId;
            clone.highlightedFeature = this.highlightedFeature;
            return clone;
        }
    }
}
