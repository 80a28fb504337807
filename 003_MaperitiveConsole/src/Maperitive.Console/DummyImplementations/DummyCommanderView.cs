// The console has no command prompt window: a commander view that does nothing.
using System;
using Deska.EventHandling;
using Deska.Mvp;
using Maperitive.Gui.Models;
using Maperitive.Gui.Views;

namespace Maperitive.Console.DummyImplementations
{
    /// <summary>
    /// Every event accessor discards its handler, so subscribers are never stored and none of these
    /// events can fire, yet presenters can still subscribe and unsubscribe without error.
    /// </summary>
    public class DummyCommanderView : ICommanderView
    {
        public event EventHandler AbortTaskButtonClicked
        {
            add { }
            remove { }
        }

        public event EventHandler CommandClear
        {
            add { }
            remove { }
        }

        public event EventHandler<CommandEventArgs> CommandEntered
        {
            add { }
            remove { }
        }

        public event EventHandler CommandMemoryMoveToPrevious
        {
            add { }
            remove { }
        }

        public event EventHandler CommandMemoryMoveToNext
        {
            add { }
            remove { }
        }

        public event EventHandler<KeyPressedEventArgs> CommandTextTyped
        {
            add { }
            remove { }
        }

        public event EventHandler PromptFocused
        {
            add { }
            remove { }
        }

        public event EventHandler PromptLostFocus
        {
            add { }
            remove { }
        }

        /// <summary>
        /// Anything reading the prompt always gets an empty command and false for focus.
        /// </summary>
        public string CommandText
        {
            get { return string.Empty; }
        }

        public bool IsCommandPromptInFocus
        {
            get { return false; }
        }

        /// <summary>
        /// All methods from here on are no-ops. Build adds nothing to the container it is given,
        /// and Dispose has nothing to release.
        /// </summary>
        public void FocusOnCommandPrompt(bool focusAchievedByPressingEnter)
        {
        }

        public void IndicateTaskIsAborting()
        {
        }

        public void SelectAllCommandText()
        {
        }

        public void SetCommandPromptBoxColor(string color)
        {
        }

        public void SetCommandText(string value)
        {
        }

        public void Build(IDockablePanel container)
        {
        }

        public void Dispose()
        {
        }
    }
}
