// Stand-in for the missing Karta map engine: a layer of non-OSM data (GPX, contours) turned into tagged OSM objects and drawn by the rules.
using System;
using Brejc.Common.Tasks;
using Brejc.Geometry;
using Brejc.OsmLibrary;
using Karta.MapPainting;
using Karta.RenderingRules;

namespace Karta.DataSources
{
    public class TaggedFeaturesLayer : MapDataLayerBase, IRulesDrivenMapDataLayer
    {
        private readonly IInMemoryOsmDataSource osmData;
        private readonly string description;
        private readonly int paintingCycle;
        private IRenderingRuleset rules;

        public TaggedFeaturesLayer(IInMemoryOsmDataSource osmData, string description, int paintingCycle)
        {
            this.osmData = osmData;
            this.description = description;
            this.paintingCycle = paintingCycle;
        }

        public IInMemoryOsmDataSource OsmData
        {
            get { return this.osmData; }
        }

        public IRenderingRuleset Rules
        {
            get { return this.rules; }
        }

        public override BoundingBox BoundingBox
        {
            get { return OsmFileMapDataSource.OsmBoundingBoxOf(this.osmData); }
        }

        public override string Description
        {
            get { return this.description; }
        }

        public override bool IsSystem
        {
            get { return false; }
        }

        public override bool IsReloadable
        {
            get { return false; }
        }

        public override bool UsesWeb
        {
            get { return false; }
        }

        public override void SetRules(IRenderingRuleset rules)
        {
            this.WatchRules(this.rules, rules);
            this.rules = rules;
            this.InvokeMapDataLayerUpdated();
        }

        public override void Reload(ITaskExecutionContext taskExecutionContext)
        {
            throw new NotSupportedException();
        }

        public override void RegisterPaintingSlots(IMapPaintingSlotsRegistry mapPaintingSlotsRegistry)
        {
            if (this.rules != null)
            {
                OsmRulesPaintableElement.RegisterSlots(mapPaintingSlotsRegistry, this.LayerId, this.osmData, this.rules);
            }
        }

        public override IMapDataLayer CloneLayer()
        {
            TaggedFeaturesLayer clone = new TaggedFeaturesLayer(this.osmData, this.description, this.paintingCycle);
            clone.LayerId = this.LayerId;
            clone.rules = this.rules;
            clone.IsVisible = this.IsVisible;
            return clone;
        }

        public override string ToString()
        {
            return this.description;
        }

        internal static long AddPointsAsWay(InMemoryOsmDatabase db, long nextId, IPointD2List points, Tag[] tags)
        {
            OsmWay way = new OsmWay(nextId++);
            foreach (IPointD2 point in points)
            {
                OsmNode node = new OsmNode(nextId++, point.X, point.Y);
                db.AddNode(node);
                way.Nodes.Add(node.ObjectId);
            }

            foreach (Tag tag in tags)
            {
                way.SetTag(tag.Key, tag.Value);
            }

            db.AddWay(way);
            return nextId;
        }
    }
}
