/*
 * Creates printing bounds covering a 100 by 100 pixel screen square from the given mouse position
 * and selects them on the map. The bounds object comes from the map projection and is set from
 * view coordinates. It is stored in the shared printing-bounds scripting parameter. The map
 * element representing that bounds object is then selected, so the user can adjust it.
 */
using Brejc.Common.Commands;
using Brejc.Common.Tasks;
using Brejc.MapProjections;
using Karta;
using Karta.MapControlling;
using Karta.Scripting.Parameters;

#pragma warning disable 1591

namespace Maperitive.Commands
{
    [UserCommand(Alias = CommandAlias, Description = "creates printing bounds at the current mouse position", Hidden = true)]
    public class PlacePrintingBoundsHereCommand : UserCommandBase
    {
        public const string CommandAlias = "place-print-bounds";
        private readonly IMap map;
        private readonly PrintingBoundsScriptingParameter boundsScriptingParameter;
        private readonly IMapDisplayController mapDisplayController;

        public PlacePrintingBoundsHereCommand(IMainMapContext mainMapContext, PrintingBoundsScriptingParameter boundsScriptingParameter, IMapDisplayController mapDisplayController)
        {
            this.map = mainMapContext.MainMap;
            this.boundsScriptingParameter = boundsScriptingParameter;
            this.mapDisplayController = mapDisplayController;
        }

        [UserCommandArgument(Name = "pos", Description = "position of the top-left corner of the printing bounds (in screen coordinates)")]
        public MousePosition Position
        {
            get;
            set;
        }

        public override void Execute(ITaskExecutionContext context)
        {
            IPrintingBounds bounds = this.map.MapProjection.CreatePrintingBounds();
            // The square is given in view (screen) pixels: top-left at the mouse position and
            // bottom-right 100 pixels further in each direction.
            bounds.SetPrintingBoundsUsingViewBounds(this.Position.X, this.Position.Y, this.Position.X + 100, this.Position.Y + 100);
            this.boundsScriptingParameter.SetValue(bounds);
            // Unlike the geometry-bounds command, the lookup here uses the bounds object itself
            // rather than the scripting parameter.
            ITouchableMapElement element = this.map.FindMapElementRepresentingObject(bounds);
            this.mapDisplayController.SelectMapElement(element);
        }
    }
}
