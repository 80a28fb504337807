/*
 * Zooms the main map to the extent of a user map source chosen by index. The layer's bounding box
 * is transformed from the source's spatial reference into the map's SRID. A navigator created from
 * the map projection then zooms to that area. Built-in layers are refused, and a layer with no
 * bounding box, or an unset one, leaves the view unchanged. An unknown index is reported as a
 * command error rather than as a KeyNotFoundException.
 */
using System.Collections.Generic;
using Brejc.Common.Commands;
using Brejc.Common.Tasks;
using Brejc.Geometry;
using Brejc.SpatialReferencing;
using Karta;
using Karta.MapControlling;
using Karta.MapProjections;
using Karta.Scripting.Parameters;

#pragma warning disable 1591

namespace Maperitive.Commands
{
    [UserCommand(Alias = CommandAlias, Description = "zooms to extents of a specific map source")]
    public class ZoomSourceCommand : UserCommandBase
    {
        public const string CommandAlias = "zoom-source";
        private readonly IMap map;
        private int sourceIndex;
        private readonly ISrsTransformationService srsTransformationService;

        public ZoomSourceCommand(IMainMapContext mainMapContext, ISrsTransformationService srsTransformationService)
        {
            this.srsTransformationService = srsTransformationService;
            this.map = mainMapContext.MainMap;
        }

        [UserCommandArgument(Name = "index", Description = "source index", ParameterType = typeof(IMapDataLayerRegistryParameter))]
        public int SourceIndex
        {
            get
            {
                return this.sourceIndex;
            }
            set
            {
                this.sourceIndex = value;
            }
        }

        public override void Execute(ITaskExecutionContext context)
        {
            try
            {
                IMapDataLayer layer = this.map.GetUserLayerByIndex(this.sourceIndex);
                // System layers are refused before the bounding box is read.
                if (layer.IsSystem)
                {
                    throw new CommandExecutionException("Cannot remove a built-in source");
                }
                BoundingBox sourceBbox = layer.BoundingBox;
                // When the box is null or not set, the command ends without moving the map and
                // reports nothing.
                if (sourceBbox != null && sourceBbox.IsSet)
                {
                    BoundingBox bboxInMapSrs = this.srsTransformationService.TransformBbox(sourceBbox, this.map.Srid);
                    this.map.MapProjection.CreateNavigator().ZoomToArea(bboxInMapSrs.Bounds, 1.01f);
                }
            }
            catch (KeyNotFoundException)
            {
                throw new CommandExecutionException("There is no map source with an index {0}", this.sourceIndex);
            }
        }
    }
}
