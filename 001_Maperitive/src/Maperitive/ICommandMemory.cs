/*
 * Command history: ICommandMemory only stores commands, while the controller adds listing,
 * clearing, filling, and moving backward and forward through a current command.
 */
using System.Collections.Generic;

namespace Maperitive
{
    public interface ICommandMemory
    {
        void StoreCommand(string commandText);
    }

    public interface ICommandMemoryController : ICommandMemory
    {
        IList<string> CommandList { get; }

        string CurrentCommand { get; }

        void Clear();

        void Fill(IEnumerable<string> commands);

        bool MoveNext();

        bool MovePrevious();
    }
}
