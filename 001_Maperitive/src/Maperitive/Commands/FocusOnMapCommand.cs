/*
 * Gives keyboard focus to the map by first activating the map panel on the desktop and then
 * focusing the map display. Outside an interactive context it returns at once and does nothing, so
 * scripts run without a user interface skip it without error.
 */
using Brejc.Common.Commands;
using Brejc.Common.Tasks;
using Karta;
using Karta.MapControlling;
using Brejc.Common;
using Maperitive.Gui.Services;

namespace Maperitive.Commands
{
    [UserCommand(Alias = CommandAlias, Description = "sets the focus on the map")]
    public class FocusOnMapCommand : UserCommandBase
    {
        public const string CommandAlias = "focus-map";
        private readonly IMaperitiveDesktop maperitiveDesktop;

        private readonly IMapDisplay mapDisplay;

        public FocusOnMapCommand(IMaperitiveDesktop maperitiveDesktop, IMapDisplay mapDisplay)
        {
            this.maperitiveDesktop = maperitiveDesktop;
            this.mapDisplay = mapDisplay;
        }

        public override void Execute(ITaskExecutionContext context)
        {
            if (!context.IsInteractive)
            {
                return;
            }
            this.maperitiveDesktop.ActivateMapPanel();
            this.mapDisplay.Focus();
        }
    }
}
