/*
 * Zooms the main map in by one step, calling ZoomBy with 1.01 on a fresh navigator from the map
 * projection; zoom-out uses the reciprocal of this factor.
 */
using Brejc.Common.Commands;
using Brejc.Common.Tasks;
using Brejc.MapProjections;
using Karta;
using Karta.MapControlling;

namespace Maperitive.Commands
{
    [UserCommand(Alias = CommandAlias, Description = "zooms in")]
    public class ZoomInCommand : UserCommandBase
    {
        public const string CommandAlias = "zoom-in";
        private readonly IMap map;

        public ZoomInCommand(IMainMapContext mainMapContext)
        {
            this.map = mainMapContext.MainMap;
        }

        public override void Execute(ITaskExecutionContext context)
        {
            this.map.MapProjection.CreateNavigator().ZoomBy(1.01);
        }
    }
}
