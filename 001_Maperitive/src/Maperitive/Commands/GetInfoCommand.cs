/*
 * Writes a detailed report on the one search result that has focus: its feature type and id, then
 * its tags in sorted order, then its property entries. The result comes from the search results
 * kept in the mapping shell context. Before anything is written, the command checks that results
 * exist, that they are not empty and that one element has focus, and logs a message if any check
 * fails.
 */
using System.Collections.Generic;
using Brejc.Common.Commands;
using Brejc.Common.Tasks;
using Brejc.OsmLibrary.Features;

namespace Maperitive.Commands
{
    [UserCommand(Alias = CommandAlias, Description = "displays detailed information about the currently focused map object")]
    public class GetInfoCommand : UserCommandBase
    {
        public const string CommandAlias = "get-info";
        private readonly MappingShellContext mappingShellContext;

        public GetInfoCommand(MappingShellContext mappingShellContext)
        {
            this.mappingShellContext = mappingShellContext;
        }

        public override void Execute(ITaskExecutionContext context)
        {
            FeatureQueryResults results = this.mappingShellContext.FeatureQueryResults;
            // Null results and an empty feature are handled alike, so both cases log the same
            // message.
            if (results == null || results.Feature.IsEmpty)
            {
                context.Write("No objects to show");
                return;
            }

            // Results can exist with nothing focused, for example before find-next or find-prev
            // has chosen an item. ElementInFocus is read only after this check.
            if (!results.HasFocusOnElement)
            {
                context.Write("None of the objects is in focus");
                return;
            }

            RenderElementInfo(results.ElementInFocus.ElementInfo, context);
        }

        /// <summary>
        /// Each tag is written on its own indented line with the key and value quoted, so empty
        /// values stay visible as ''. Properties are written unquoted, in the order the dictionary
        /// yields them.
        /// </summary>
        private static void RenderElementInfo(FeatureElementInfo info, ITaskExecutionContext context)
        {
            context.Write("{0} (id={1})", info.FeatureType, info.Id);

            context.Write("Tags:");
            foreach (var tag in info.EnumerateTagsSorted())
            {
                context.Write("   '{0}' = '{1}'", tag.Key, tag.Value);
            }

            context.Write("Properties:");
            foreach (KeyValuePair<string, object> entry in info.Properties)
            {
                context.Write("   {0} = {1}", entry.Key, entry.Value);
            }
        }
    }
}
