/*
 * Implements the zoom-selected-object command. It zooms the main map's view onto the geographic
 * bounding rectangle of the map element currently selected in the display controller.
 */
using Brejc.Common.Commands;
using Brejc.Common.Tasks;
using Karta.MapControlling;

namespace Maperitive.Commands
{
	[UserCommand(Alias = ZoomOnSelectedObjectCommand.CommandAlias, Description = "zooms on the selected map object")]
	public class ZoomOnSelectedObjectCommand : UserCommandBase
	{
		public const string CommandAlias = "zoom-selected-object";

		private readonly Karta.IMap map;
		private readonly IMapDisplayController mapDisplayController;

		public ZoomOnSelectedObjectCommand(IMainMapContext mainMapContext, IMapDisplayController mapDisplayController)
		{
			this.map = mainMapContext.MainMap;
			this.mapDisplayController = mapDisplayController;
		}

		public override void Execute(ITaskExecutionContext context)
		{
			Karta.ITouchableMapElement selectedMapElement = this.mapDisplayController.SelectedMapElement;
			// Having no selection is not an error; the command writes a message and leaves the
			// view as it is.
			if (selectedMapElement == null)
			{
				context.Write("No map object is selected, nothing to zoom on,");
				return;
			}
			// A fresh navigator is created for each call, and it zooms to the selected element's
			// geographic bounding rectangle.
			this.map.MapProjection.CreateNavigator().ZoomToArea(selectedMapElement.ElementGeoBounds.BoundingRectangle.Bounds, 1.1f);
		}
	}
}
