/*
 * Creates a rectangular geometry bounds object from a mouse position on the map and selects it for
 * editing. The rectangle spans from the given screen point to a point 100 pixels further right and
 * down. Both corners are unprojected into map coordinates and tagged with the map's SRID. The
 * result is stored in the shared geometry-bounds scripting parameter, and the map element that
 * represents that parameter is then selected.
 */
using Brejc.Common.Commands;
using Brejc.Common.Tasks;
using Brejc.Geometry;
using Karta;
using Karta.MapControlling;
using Karta.Scripting.Parameters;

#pragma warning disable 1591

namespace Maperitive.Commands
{
    [UserCommand(Alias = CommandAlias, Description = "creates geometry bounds at the current mouse position", Hidden = true)]
    public class PlaceGeometryBoundsHereCommand : UserCommandBase
    {
        public const string CommandAlias = "place-geo-bounds";
        private readonly IMap map;
        private readonly GeometryBoundsScriptingParameter boundsScriptingParameter;
        private readonly IMapDisplayController mapDisplayController;

        public PlaceGeometryBoundsHereCommand(IMainMapContext mainMapContext, GeometryBoundsScriptingParameter boundsScriptingParameter, IMapDisplayController mapDisplayController)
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
            // Both corners are converted from screen coordinates through the map projection. The
            // second corner is 100 pixels right and down, so the box size on the ground depends on
            // the current zoom.
            IPointD2 mousePosLatLon = this.map.MapProjection.Unproject(this.Position.ToGeometryPoint());
            IPointD2 mousePosLatLon2 = this.map.MapProjection.Unproject(new PointF2(this.Position.X + 100, this.Position.Y + 100));
            RectangularGeometryBounds bounds = new RectangularGeometryBounds(this.map.Srid, new Bounds2(mousePosLatLon, mousePosLatLon2));
            this.boundsScriptingParameter.SetValue(bounds);
            // The lookup uses the scripting parameter object rather than the bounds, so the
            // element found is the one bound to that parameter.
            ITouchableMapElement element = this.map.FindMapElementRepresentingObject(this.boundsScriptingParameter);
            this.mapDisplayController.SelectMapElement(element);
        }
    }
}
