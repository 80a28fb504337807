// Stand-in for the missing Deska framework: GUI events sent through the event aggregator, and key presses.
using System;
using System.Windows.Forms;

namespace Deska.EventHandling
{
    public enum GenericGuiEventType
    {
        ApplicationMenuOpened,
        ApplicationMenuClosed,
    }

    public class GenericGuiEvent
    {
        private readonly GenericGuiEventType eventType;

        public GenericGuiEvent(GenericGuiEventType eventType)
        {
            this.eventType = eventType;
        }

        public GenericGuiEventType EventType
        {
            get { return this.eventType; }
        }
    }

    public class KeyPressedEventArgs : EventArgs
    {
        private readonly Keys key;
        private readonly char keyChar;

        public KeyPressedEventArgs(Keys key)
        {
            this.key = key;
        }

        public KeyPressedEventArgs(char keyChar)
        {
            this.keyChar = keyChar;
        }

        public Keys Key
        {
            get { return this.key; }
        }

        public char KeyChar
        {
            get { return this.keyChar; }
        }

        public bool Handled { get; set; }
    }
}
