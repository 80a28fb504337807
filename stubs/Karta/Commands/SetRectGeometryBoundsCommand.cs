// Stand-in for the missing Karta map engine: the command the properties editor runs to set the geometry bounds.
using System;
using Brejc.Common.Commands;
using Brejc.Common.Tasks;
using Brejc.Geometry;
using Karta.Scripting.Parameters;

namespace Karta.Commands
{
    [UserCommand(Alias = "set-rect-geo-bounds", Description = "sets the geometry bounds to a rectangle", Hidden = true)]
    public class SetRectGeometryBoundsCommand : UserCommandBase
    {
        private readonly GeometryBoundsScriptingParameter parameter;
        private readonly RectangularGeometryBounds bounds;

        public SetRectGeometryBoundsCommand(GeometryBoundsScriptingParameter parameter, RectangularGeometryBounds bounds)
        {
            this.parameter = parameter;
            this.bounds = bounds;
        }

        public override void Execute(ITaskExecutionContext context)
        {
            this.parameter.SetValue(this.bounds);
        }
    }
}
