/*
 * Writes the projected coordinates of each point in the focused feature element from the last
 * feature query. It reads the query results shared in the mapping shell context, reports when
 * there are no results or nothing is focused, and for a polyline element projects its points with
 * the main map's projection and writes one "x, y" line per point.
 */
using Brejc.Common.Commands;
using Brejc.Common.Tasks;
using System.Diagnostics.CodeAnalysis;
using Karta.MapControlling;

namespace Maperitive.Commands
{
    /// <summary>
    /// Show the points that make up the focused element
    /// </summary>
    [UserCommand(Alias = CommandAlias)]
    [SuppressMessage("Microsoft.Naming", "CA1702:CompoundWordsShouldBeCasedCorrectly", MessageId = "ViewPoints")]
    public class ListViewPointsCommand : UserCommandBase
    {
        public const string CommandAlias = "list-viewpoints";

        private readonly MappingShellContext mappingShellContext;
        private readonly Karta.IMap map;

        public ListViewPointsCommand(MappingShellContext mappingShellContext, IMainMapContext mainMapContext)
        {
            this.mappingShellContext = mappingShellContext;
            this.map = mainMapContext.MainMap;
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1800:DoNotCastUnnecessarily")]
        public override void Execute(ITaskExecutionContext context)
        {
            var featureQueryResults = mappingShellContext.FeatureQueryResults;
            // Null results and results with an empty feature get the same message.
            if ((featureQueryResults == null) || (featureQueryResults.Feature.IsEmpty))
            {
                context.Write("No objects to show");
                return;
            }
            else if (!featureQueryResults.HasFocusOnElement)
            {
                context.Write("None of the objects is in focus");
                return;
            }
            var featureElement = featureQueryResults.ElementInFocus;
            // Only polyline elements produce output; any other kind of focused element returns
            // without writing anything.
            if (featureElement is Brejc.OsmLibrary.Features.IFeaturePolylineElement)
            {
                var polylineElement = featureElement as Brejc.OsmLibrary.Features.IFeaturePolylineElement;
                // Points are written in projected map coordinates, not in the element's own stored
                // coordinates.
                map.MapProjection.Project(polylineElement.Points).ForEachPoint((x, y) => context.Write("{0}, {1}", x, y));
            }
        }
    }
}
