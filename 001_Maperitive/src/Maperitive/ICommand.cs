using System.Collections.Generic;

namespace Maperitive
{
    /// <summary>
    /// An interface that defines the methods that each command must implement.
    /// </summary>
    public interface ICommand
    {
        /// <summary>
        /// Assigns the command arguments.
        /// </summary>
        /// <param name="args">The arguments.</param>
        /// <param name="commandInfo">The command info.</param>
        void AssignArguments(IList<string> args, CommandInfo commandInfo);

        /// <summary>
        /// Executes the command.
        /// </summary>
        /// <param name="context">The execution context.</param>
        void Execute(CommandExecutionContext context);
    }
}
