/*
 * Writes the geometry bounds currently held by the bounds scripting parameter to the command log,
 * in the parameter's own string serialization. Nothing is changed. The command only reports the
 * value that other commands have set or will read.
 */
using Brejc.Common.Commands;
using Brejc.Common.Tasks;
using Brejc.Geometry;
using Karta.Scripting.Parameters;

namespace Maperitive.Commands
{
    [UserCommand(Alias = "dump-geo-bounds", Description = "prints out the currently set geometry bounds to the command log")]
    public class DumpGeometryBoundsCommand : UserCommandBase
    {
        private readonly GeometryBoundsScriptingParameter scriptingParameter;

        public DumpGeometryBoundsCommand(GeometryBoundsScriptingParameter scriptingParameter)
        {
            this.scriptingParameter = scriptingParameter;
        }

        public override void Execute(ITaskExecutionContext context)
        {
            // The bounds come from the scripting parameter, not from the map view, so they may
            // differ from what is on screen.
            IGeometryBounds bounds = this.scriptingParameter.FetchGeometryBounds();

            context.Write(bounds.SerializeToString());
        }
    }
}
