namespace Maperitive
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Stored commands.
    /// </summary>
    public class CommandMemory : ICommandMemoryController, ICommandMemory
    {
        /// <summary>
        /// Entries run oldest first. StoreCommand appends at the end and
        /// DeleteOldHistoryIfNecessary removes from index 0.
        /// </summary>
        private List<string> commands = new List<string>();
        /// <summary>
        /// Ranges from 0 to commands.Count. A value of Count means the cursor sits past the newest
        /// entry, as on a fresh prompt.
        /// </summary>
        private int cursor;
        private readonly int maxHistorySize;

        /// <summary>
        /// Initializes a new instance of the <see cref="CommandMemory"/> class.
        /// </summary>
        /// <param name="maxHistorySize">Maximum size of the history.</param>
        public CommandMemory(int maxHistorySize)
        {
            this.maxHistorySize = maxHistorySize;
        }

        /// <summary>
        /// Gets the command list.
        /// </summary>
        /// <value>The command list.</value>
        public IList<string> CommandList
        {
            get { return commands; }
        }

        /// <summary>
        /// Gets the current command.
        /// </summary>
        /// <value>The current command.</value>
        public string CurrentCommand
        {
            get
            {
                if (commands.Count == 0)
                {
                    return null;
                }

                int pos = cursor;
                // Past the newest entry, the newest command is returned. With 3 commands and
                // cursor 3, this gives commands[2].
                if (pos >= commands.Count)
                {
                    pos--;
                }

                return commands[pos];
            }
        }

        /// <summary>
        /// Clears the commands stored in this instance of the <see cref="CommandMemory"/> class.
        /// </summary>
        public void Clear()
        {
            // The cursor is not reset here. CurrentCommand still returns null while the list is
            // empty, and the next Fill or StoreCommand resets it.
            commands.Clear();
        }

        /// <summary>
        /// Fills this instance of the <see cref="CommandMemory"/> class with the specified commands.
        /// </summary>
        /// <param name="commands">The commands.</param>
        public void Fill(IEnumerable<string> commands)
        {
            this.commands.Clear();
            this.commands.AddRange(commands);
            // Leaves the cursor past the newest entry, so the first MovePrevious lands on the last
            // command.
            cursor = this.commands.Count;
        }

        /// <summary>
        /// Moves to the next command.
        /// </summary>
        /// <returns>True whenever moving succeeded, false otherwise.</returns>
        public bool MoveNext()
        {
            // Lets the cursor reach Count but never go beyond it.
            if (cursor < commands.Count)
            {
                cursor++;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Moves to the previous command.
        /// </summary>
        /// <returns>True whenever moving succeeded, false otherwise.</returns>
        public bool MovePrevious()
        {
            if (cursor > 0)
            {
                cursor--;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Stores the command in th memory.
        /// </summary>
        /// <param name="commandText">The command text.</param>
        public void StoreCommand(string commandText)
        {
            // A repeated command moves to the end and is not stored twice. For example, storing
            // "a" into [a, b, c] gives [b, c, a].
            commands.Remove(commandText);
            commands.Add(commandText);
            DeleteOldHistoryIfNecessary();
            cursor = commands.Count;
        }

        private void DeleteOldHistoryIfNecessary()
        {
            // Trims oldest first. With a maxHistorySize of 0 or less, the list is left empty.
            while (commands.Count > maxHistorySize)
            {
                commands.RemoveAt(0);
            }
        }
    }
}
