/*
 * Writes the main map's current projection parameters to the command log as one comma-separated
 * line. If the mouse position scripting parameter was set explicitly, the parameters are computed
 * for that point as seen from the observer. Otherwise they are computed for the observer alone.
 */
using System.Globalization;
using Brejc.Common;
using Brejc.Common.Commands;
using Brejc.Common.Tasks;
using Karta;
using Karta.MapControlling;
using Karta.Scripting.Parameters;

namespace Maperitive.Commands
{
    [UserCommand(Alias = CommandAlias, Description = "prints out the current map position to the command log")]
    public class DumpPositionCommand : UserCommandBase
    {
        public const string CommandAlias = "dump-pos";
        private readonly IMap map;
        private readonly MousePositionScriptingParameter mousePositionScriptingParameter;

        public DumpPositionCommand(IMainMapContext mainMapContext, MousePositionScriptingParameter mousePositionScriptingParameter)
        {
            this.map = mainMapContext.MainMap;
            this.mousePositionScriptingParameter = mousePositionScriptingParameter;
        }

        public override void Execute(ITaskExecutionContext context)
        {
            // IsExplicitlySet picks the branch: an explicit mouse position is converted to a
            // geometry point and passed with the observer, and the fallback uses only the
            // observer.
            var list = this.mousePositionScriptingParameter.IsExplicitlySet
                ? this.map.MapProjection.FetchProjectionParametersForViewPoint(
                    this.map.MapProjection.Observer,
                    this.mousePositionScriptingParameter.FetchValue().ToGeometryPoint())
                : this.map.MapProjection.FetchProjectionParameters(this.map.MapProjection.Observer);

            // Each entry becomes "abbreviation=exact value" under the invariant culture, joined
            // with ", ", so two parameters give "a=1.5, b=2" whatever the user's locale.
            string text = StringEx.Concat(
                list,
                p => string.Format(CultureInfo.InvariantCulture, "{0}={1}", p.ParameterAbbreviation, p.ExactValueAsString),
                ", ");
            context.Write(text);
        }
    }
}
