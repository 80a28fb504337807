/*
 * Moves keyboard focus to the command prompt of the commander view; when the command runs
 * non-interactively, for example from a script, it does nothing.
 */
using Brejc.Common.Commands;
using Brejc.Common.Tasks;
using Maperitive.Gui.Views;

namespace Maperitive.Commands
{
    [UserCommand(Alias = CommandAlias, Description = "sets the focus on the command prompt")]
    public class PromptCommand : UserCommandBase
    {
        public const string CommandAlias = "prompt";
        private readonly ICommanderView commanderView;

        public PromptCommand(ICommanderView commanderView)
        {
            this.commanderView = commanderView;
        }

        public override void Execute(ITaskExecutionContext context)
        {
            // With no interactive user there is no one to receive focus, so the view is left
            // alone.
            if (context.IsInteractive == false)
            {
                return;
            }

            this.commanderView.FocusOnCommandPrompt(false);
        }
    }
}
