/*
 * Clears the remembered list of commands that the shell has run, through the injected command
 * memory controller; there are no arguments and nothing is written to the log.
 */
using Brejc.Common.Commands;
using Brejc.Common.Tasks;

namespace Maperitive.Commands
{
    [UserCommand(Alias = "clear-command-history", Description = "clears the command history")]
    public class ClearCommandHistoryCommand : UserCommandBase
    {
        private readonly ICommandMemoryController commandMemory;

        public ClearCommandHistoryCommand(ICommandMemoryController commandMemory)
        {
            this.commandMemory = commandMemory;
        }

        public override void Execute(ITaskExecutionContext context)
        {
            this.commandMemory.Clear();
        }
    }
}
