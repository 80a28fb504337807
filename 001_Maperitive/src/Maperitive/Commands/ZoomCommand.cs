/*
 * Sets the main map's zoom level to the factor given as a command argument.
 */
using Brejc.Common.Commands;
using Brejc.Common.Tasks;
using Karta;
using Karta.MapControlling;

namespace Maperitive.Commands {
	[UserCommand(Alias = "zoom", Description = "sets the zoom level of the map view")]
	public class ZoomCommand : UserCommandBase {
		private readonly IMap map;

		private double zoomFactor;

		public ZoomCommand( IMainMapContext mainMapContext ) {
			this.map = mainMapContext.MainMap;
		}

		[UserCommandArgument( Name = "zoom", Description = "zoom factor" )]
		public double ZoomFactor {
			get { return zoomFactor; }
			set { zoomFactor = value; }
		}

		public override void Execute( ITaskExecutionContext context ) {
			// The factor goes to the navigator as given; no range check happens here.
			map.MapProjection.CreateNavigator().SetZoom( zoomFactor );
		}
	}
}
