/*
 * Zooms the main map to the combined extent of all visible layers, converting each layer's box to
 * the map's SRID before merging.
 */
using System.Diagnostics.CodeAnalysis;
using Brejc.Common.Commands;
using Brejc.Common.Tasks;
using Brejc.Geometry;
using Brejc.SpatialReferencing;
using Karta;
using Karta.MapControlling;

namespace Maperitive.Commands {
	[UserCommand(Alias = CommandAlias, Description = "zooms to the extents of the map")]
	public class ZoomAllCommand : UserCommandBase {
		public const string CommandAlias = "zoom-all";
		private readonly IMap map;
		private readonly ISrsTransformationService srsTransformationService;

		public ZoomAllCommand( IMainMapContext mainMapContext, ISrsTransformationService srsTransformationService ){
			this.map = mainMapContext.MainMap;
			this.srsTransformationService = srsTransformationService;
		}

		public override void Execute( ITaskExecutionContext context ){
			// Starts as an empty box in the map's SRID; if no visible layer has a set box it stays
			// unset and the view is left unchanged.
			BoundingBox totalBbox = new BoundingBox( map.Srid );
			// Compute total coverage of all visible layers.
			foreach ( IMapDataLayer layer in map.EnumerateLayers( delegate( IMapDataLayer ds ) {
				return ds.IsVisible;
			} ) ){
				BoundingBox bbox = layer.BoundingBox;
				if ( bbox != null && bbox.IsSet ){
					// Project bbox to target SRS.
					BoundingBox projectedBbox = srsTransformationService.TransformBbox( layer.BoundingBox, map.Srid );
					// Union returns the merged box, which replaces the running total.
					totalBbox = totalBbox.Union( projectedBbox );
				}
			}
			if ( totalBbox != null && totalBbox.IsSet ){
				map.MapProjection.CreateNavigator().ZoomToArea( totalBbox.Bounds, 1.01f );
			}
		}
	}
}
