/*
 * Zooms the main map to what the last feature query selected, preferring the focused element over
 * the whole feature.
 */
using Brejc.Common.Commands;
using Brejc.Common.Tasks;
using Brejc.Geometry;
using Karta;
using Karta.MapControlling;

namespace Maperitive.Commands {
	[UserCommand(Alias = CommandAlias, Description = "zooms to the currently focused element")]
	public class ZoomSelectionCommand : UserCommandBase {
		public const string CommandAlias = "zoom-selection";

		private readonly MappingShellContext mappingShellContext;
		private readonly IMap map;

		public ZoomSelectionCommand( MappingShellContext mappingShellContext, IMainMapContext mainMapContext ){
			this.mappingShellContext = mappingShellContext;
			this.map = mainMapContext.MainMap;
		}

		public override void Execute( ITaskExecutionContext context ){
			// With no query results the command only writes a message and does not fail.
			if ( mappingShellContext.FeatureQueryResults == null ){
				context.Write( "Nothing is selected so nothing to zoom into" );
			} else {
				Bounds2 b;
				// A focused element narrows the zoom to that element; otherwise the bounds of the
				// whole queried feature are used.
				if ( mappingShellContext.FeatureQueryResults.HasFocusOnElement ){
					b = mappingShellContext.FeatureQueryResults.ElementInFocus.Bounds;
				} else {
					b = mappingShellContext.FeatureQueryResults.Feature.Bounds;
				}
				b.InflateBy( 1.2 );
				map.MapProjection.CreateNavigator().ZoomToArea( b, 1.01f );
			}
		}
	}
}
