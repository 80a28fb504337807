// Stand-in for the missing Karta map engine: the system layer that highlights the feature a search found.
using System;
using System.Drawing;
using Brejc.Cartography;
using Brejc.Cartography.AutoLabelPlacement;
using Brejc.Common.Tasks;
using Brejc.Geometry;
using Brejc.MapProjections;
using Brejc.OsmLibrary.Features;
using Karta.Painting;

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
            if (this.highlightedFeature != null && this.highlightedFeature.Feature != null)
            {
                mapPaintingSlotsRegistry.RegisterSlot("highlight", new HighlightElement(this.highlightedFeature.Feature, this.LayerId), 1000, 0, false, this.LayerId);
            }
        }

        public override IMapDataLayer CloneLayer()
        {
            HighlightLayer clone = new HighlightLayer();
            clone.LayerId = this.LayerId;
            clone.highlightedFeature = this.highlightedFeature;
            return clone;
        }

        /// <summary>
        /// Draws the found feature's lines, area outlines and points in a highlight color (feature coordinates are WGS84).
        /// </summary>
        private class HighlightElement : IPaintableMapElement
        {
            private readonly IFeature feature;
            private readonly int ownerLayerId;

            public HighlightElement(IFeature feature, int ownerLayerId)
            {
                this.feature = feature;
                this.ownerLayerId = ownerLayerId;
            }

            public int OwnerLayerId
            {
                get { return this.ownerLayerId; }
            }

            public void Paint(IMapRenderingContext context)
            {
                IMapProjection projection = context.MapProjection.GetProjectionForSrid(4326);
                PaintStyling style = new PaintStyling();
                style.Set("pen-color", Color.FromArgb(200, 255, 0, 255));
                style.Set("pen-width", 4f);
                style.Set("fill-color", Color.FromArgb(200, 255, 0, 255));
                context.Painter.BeginGroup("highlight", style);
                foreach (IFeaturePolylineElement polyline in this.feature.Polylines)
                {
                    context.Painter.DrawLines(projection.Project(polyline.Points));
                }

                foreach (IFeaturePolygonElement polygon in this.feature.Polygons)
                {
                    context.Painter.DrawLines(projection.Project(polygon.Points));
                }

                foreach (IFeaturePointElement point in this.feature.Points)
                {
                    PointF2 p = projection.Project(point.Point);
                    context.Painter.PaintRectangle(PaintOperation.Fill, p.X - 5, p.Y - 5, 10, 10);
                }

                context.Painter.EndGroup();
            }

            public void CollectLabels(LabelPlacementProblem labels, IMapRenderingContext context)
            {
            }

            public void PaintLabels(LabelPlacementSolution labels, IMapRenderingContext context)
            {
            }

            public IPaintableMapElement CloneElementForRendering()
            {
                return this;
            }
        }
    }
}
