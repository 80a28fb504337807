/*
 * Carries a command's text, which is fixed at construction, and a CommandTypingHandled flag. The
 * flag starts false and a handler can set it to mark the typing as handled.
 */
using System;

namespace Maperitive.Gui.Models
{
    public class CommandEventArgs : EventArgs
    {
        private string commandText;
        private bool commandTypingHandled;

        public CommandEventArgs(string commandText)
        {
            this.commandText = commandText;
        }

        public string CommandText
        {
            get
            {
                return commandText;
            }
        }

        public bool CommandTypingHandled
        {
            get
            {
                return commandTypingHandled;
            }
            set
            {
                commandTypingHandled = value;
            }
        }
    }
}
