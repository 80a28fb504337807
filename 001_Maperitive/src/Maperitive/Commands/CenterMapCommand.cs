/*
 * Recenters the main map on a mouse position supplied through a scripting parameter. Execute reads
 * the position only when the parameter was explicitly set. It converts the position to a geometry
 * point, unprojects it through the map's current projection into map coordinates, and hands that
 * point to a new navigator. When the parameter is unset, the command does nothing and writes
 * nothing.
 */
using Brejc.Common.Commands;
using Brejc.Common.Tasks;
using Brejc.Geometry;
using Karta.MapControlling;
using Karta.Scripting.Parameters;

namespace Maperitive.Commands
{
    /// <summary>
    /// Center map command.
    /// </summary>
    [UserCommand(Alias = CommandAlias, Description = "centers the map on the current mouse position", Hidden = true)]
    public class CenterMapCommand : UserCommandBase
    {
        public const string CommandAlias = "center-map";

        /// <summary>
        /// Taken from the main map context once, in the constructor, so the command keeps acting on
        /// that map instance.
        /// </summary>
        private readonly Karta.IMap map;
        private readonly MousePositionScriptingParameter mousePositionScriptingParameter;

        public CenterMapCommand(IMainMapContext mainMapContext, MousePositionScriptingParameter mousePositionScriptingParameter)
        {
            this.map = mainMapContext.MainMap;
            this.mousePositionScriptingParameter = mousePositionScriptingParameter;
        }

        public override void Execute(ITaskExecutionContext context)
        {
            if (mousePositionScriptingParameter.IsExplicitlySet)
            {
                MousePosition mousePosition = mousePositionScriptingParameter.FetchValue();
                var geometryPoint = mousePosition.ToGeometryPoint();
                PointD2 centerPoint = map.MapProjection.Unproject(geometryPoint);
                map.MapProjection.CreateNavigator().CenterMapOnPoint(centerPoint);
            }
        }
    }
}
