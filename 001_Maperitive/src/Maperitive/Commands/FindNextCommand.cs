/*
 * Moves to the next feature in the search results kept in the mapping shell context, then zooms
 * the map to it by running the zoom-selection command through the script executor. Results left by
 * an earlier search are the shared state. With no results, or at the end of the list, a message is
 * logged and the map does not move.
 */
using Brejc.Common.Commands;
using Brejc.Common.Tasks;
using Deska.Scripting;

namespace Maperitive.Commands
{
    [UserCommand(Alias = CommandAlias, Description = "moves to the next item in search results")]
    public class FindNextCommand : UserCommandBase
    {
        public const string CommandAlias = "find-next";
        private readonly MappingShellContext mappingShellContext;
        private readonly IScriptExecutor scriptExecutor;

        public FindNextCommand(MappingShellContext mappingShellContext, IScriptExecutor scriptExecutor)
        {
            this.mappingShellContext = mappingShellContext;
            this.scriptExecutor = scriptExecutor;
        }

        public override void Execute(ITaskExecutionContext context)
        {
            // Null means no search has produced results yet.
            if (this.mappingShellContext.FeatureQueryResults == null)
            {
                context.Write("No objects to show");
                return;
            }

            // MoveNext returns null when there is no next item; in that case the position is
            // treated as the end and nothing is zoomed.
            if (this.mappingShellContext.FeatureQueryResults.MoveNext() == null)
            {
                context.Write("Reached the end of the list");
                return;
            }

            // The zoom runs by alias through the script executor with SkipSyntaxCheck, reusing the
            // zoom-selection command, which acts on the item just moved to.
            this.scriptExecutor.ExecuteCommand(ZoomSelectionCommand.CommandAlias, Deska.Scripting.CommandExecutionFlags.SkipSyntaxCheck);
        }
    }
}
