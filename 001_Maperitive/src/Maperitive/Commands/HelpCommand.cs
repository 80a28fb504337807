using Brejc.Common.Commands;
using Brejc.Common.Tasks;

namespace Maperitive.Commands
{
    [UserCommand(Alias = CommandAlias, Description = "displays basic help information")]
    public class HelpCommand : UserCommandBase
    {
        public const string CommandAlias = "help";

        public HelpCommand()
        {
        }

        /// <summary>
        /// Static text only; it never inspects the command registry, so the command names quoted
        /// here must be kept matching the real aliases by hand.
        /// </summary>
        public override void Execute(ITaskExecutionContext context)
        {
            context.Write("So you need help? Right now my human interaction module isn't very sophisticated - all I can do is to point you to the 'help-commands' command (without quotes) which will print out the list of all available commands in Maperitive.");
            context.Write("For a more detailed description of any command, simply specify the command line as an argument, for example:");
            context.Write("    help-commands export-bitmap");
            context.Write(string.Empty);
            context.Write("If you have any questions, please visit Maperitive Google Group (http://groups.google.com/group/maperitive).");
            context.Write("I'm sorry I wasn't very helpful, but I promise I'll improve in the future.");
            context.Write("Thanks for your patience.");
        }
    }
}
