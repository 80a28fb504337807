/*
 * Zooms the main map so that it shows the bounding rectangle of the given geometry bounds. A
 * navigator is created from the map projection for each run. The value 1.01 is passed to
 * ZoomToArea together with the bounds.
 */
using Brejc.Common.Commands;
using Brejc.Common.Tasks;
using Brejc.Geometry;
using Brejc.MapProjections;
using Karta;
using Karta.MapControlling;

namespace Maperitive.Commands
{
    [UserCommand(Alias = CommandAlias, Description = "zooms to the specific map bounds")]
    public class ZoomBoundsCommand : UserCommandBase
    {
        public const string CommandAlias = "zoom-bounds";
        private readonly IMap map;

        public ZoomBoundsCommand(IMainMapContext mainMapContext)
        {
            this.map = mainMapContext.MainMap;
        }

        [UserCommandArgument]
        public IGeometryBounds Bounds { get; set; }

        public override void Execute(ITaskExecutionContext context)
        {
            // Bounds must be set before this runs; only its bounding rectangle is used, not the
            // exact geometry.
            this.map.MapProjection.CreateNavigator().ZoomToArea(this.Bounds.BoundingRectangle.Bounds, 1.01f);
        }
    }
}
