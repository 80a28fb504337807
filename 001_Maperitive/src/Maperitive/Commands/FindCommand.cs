/*
 * Registers the search command under the aliases "find" and "f" with its help link. The
 * constructor only passes the main map context, the mapping shell context and the spatial
 * condition evaluation context to FindCommandBase, which holds all the search behaviour.
 */
using Brejc.Common.Commands;
using Brejc.OsmLibrary.Specifications;
using Karta.MapControlling;

namespace Maperitive.Commands
{
    [UserCommand(Aliases = new string[] { "find", "f" }, Description = "searches for map data using a query language", HelpLink = "Find")]
    [System.CLSCompliant(false)]
    public class FindCommand : FindCommandBase
    {
        public FindCommand(IMainMapContext mainMapContext, MappingShellContext mappingShellContext, ISpatialConditionEvaluationContext spatialConditionEvaluationContext)
            : base(mainMapContext, mappingShellContext, spatialConditionEvaluationContext)
        {
        }
    }
}
