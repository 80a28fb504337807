/*
 * Moves to the previous feature in the search results kept in the mapping shell context, then
 * zooms the map to it by running the zoom-selection command through the script executor. It
 * mirrors find-next. With no results, or at the start of the list, a message is logged and the
 * view stays as it is.
 */
using Brejc.Common.Commands;
using Brejc.Common.Tasks;
using Deska.Scripting;

namespace Maperitive.Commands
{
    [UserCommand(Alias = CommandAlias, Description = "moves to the previous item in search results")]
    public class FindPrevCommand : UserCommandBase
    {
        public const string CommandAlias = "find-prev";
        private readonly MappingShellContext mappingShellContext;
        private readonly IScriptExecutor scriptExecutor;

        public FindPrevCommand(MappingShellContext mappingShellContext, IScriptExecutor scriptExecutor)
        {
            this.mappingShellContext = mappingShellContext;
            this.scriptExecutor = scriptExecutor;
        }

        public override void Execute(ITaskExecutionContext context)
        {
            if (this.mappingShellContext.FeatureQueryResults == null)
            {
                context.Write("No objects to show");
                return;
            }

            // MovePrev returns null when there is no earlier item; that is reported as the
            // beginning of the list.
            if (this.mappingShellContext.FeatureQueryResults.MovePrev() == null)
            {
                context.Write("Reached the beginning of the list");
                return;
            }

            // The command reuses zoom-selection by alias and skips the syntax check, so the view
            // follows the newly selected item.
            this.scriptExecutor.ExecuteCommand(ZoomSelectionCommand.CommandAlias, Deska.Scripting.CommandExecutionFlags.SkipSyntaxCheck);
        }
    }
}
