/*
 * Zooms the main map out by one step, calling ZoomBy with 1 / 1.01, the reciprocal of the factor
 * zoom-in uses, on a fresh navigator.
 */
using Brejc.Common.Commands;
using Brejc.Common.Tasks;
using Brejc.MapProjections;
using Karta;
using Karta.MapControlling;

namespace Maperitive.Commands
{
    [UserCommand(Alias = CommandAlias, Description = "zooms out")]
    public class ZoomOutCommand : UserCommandBase
    {
        public const string CommandAlias = "zoom-out";
        private readonly IMap map;

        public ZoomOutCommand(IMainMapContext mainMapContext)
        {
            this.map = mainMapContext.MainMap;
        }

        public override void Execute(ITaskExecutionContext context)
        {
            this.map.MapProjection.CreateNavigator().ZoomBy(1 / 1.01);
        }
    }
}
