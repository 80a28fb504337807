// Stand-in for the missing Deska framework: keyboard shortcuts that run commands.
using System.Collections.Generic;
using System.Windows.Forms;
using Deska.Scripting;

namespace Deska.Infrastructure
{
    public class KeyboardShortcut
    {
        private readonly Keys keys;
        private readonly char? keyChar;
        private readonly string command;
        private readonly string scope;
        private bool isSilent;

        public KeyboardShortcut(Keys keys, string command, string scope)
        {
            this.keys = keys;
            this.command = command;
            this.scope = scope;
        }

        public KeyboardShortcut(char keyChar, string command, string scope)
        {
            this.keyChar = keyChar;
            this.command = command;
            this.scope = scope;
        }

        public Keys Keys
        {
            get { return this.keys; }
        }

        public char? KeyChar
        {
            get { return this.keyChar; }
        }

        public string Command
        {
            get { return this.command; }
        }

        public string Scope
        {
            get { return this.scope; }
        }

        public bool IsSilent
        {
            get { return this.isSilent; }
        }

        public KeyboardShortcut Silent()
        {
            this.isSilent = true;
            return this;
        }

        public string KeysToString()
        {
            if (this.keyChar.HasValue)
            {
                return this.keyChar.Value.ToString();
            }

            List<string> parts = new List<string>();
            if ((this.keys & Keys.Control) != 0)
            {
                parts.Add("Ctrl");
            }

            if ((this.keys & Keys.Shift) != 0)
            {
                parts.Add("Shift");
            }

            if ((this.keys & Keys.Alt) != 0)
            {
                parts.Add("Alt");
            }

            parts.Add((this.keys & Keys.KeyCode).ToString());
            return string.Join("+", parts);
        }

        public bool Matches(Keys pressedKeys)
        {
            if (this.keyChar.HasValue)
            {
                return KeyToChar(pressedKeys) == this.keyChar.Value;
            }

            return pressedKeys == this.keys;
        }

        private static char? KeyToChar(Keys pressedKeys)
        {
            bool shift = (pressedKeys & Keys.Shift) != 0;
            switch (pressedKeys & Keys.KeyCode)
            {
                case Keys.Add:
                    return '+';
                case Keys.Subtract:
                case Keys.OemMinus:
                    return '-';
                case Keys.Oemplus:
                    return shift ? '+' : '=';
                default:
                    return null;
            }
        }
    }

    public interface IKeyboardShortcutsProvider
    {
        void RegisterShortcuts(IKeyboardHandler keyboardHandler);
    }

    public interface IKeyboardHandler
    {
        IEnumerable<KeyboardShortcut> Shortcuts { get; }

        void RegisterShortcut(KeyboardShortcut shortcut);

        bool HandleKey(Keys keys, string scope);
    }

    public class KeyboardHandler : IKeyboardHandler
    {
        private readonly List<KeyboardShortcut> shortcuts = new List<KeyboardShortcut>();
        private readonly IScriptExecutor scriptExecutor;

        public KeyboardHandler(IEnumerable<IKeyboardShortcutsProvider> providers, IScriptExecutor scriptExecutor)
        {
            this.scriptExecutor = scriptExecutor;
            foreach (IKeyboardShortcutsProvider provider in providers)
            {
                provider.RegisterShortcuts(this);
            }
        }

        public IEnumerable<KeyboardShortcut> Shortcuts
        {
            get { return this.shortcuts; }
        }

        public void RegisterShortcut(KeyboardShortcut shortcut)
        {
            this.shortcuts.Add(shortcut);
        }

        // Global shortcuts work everywhere, scoped ones in their scope; with no scope given, scoped ones work
        // unless the user is typing into a text box.
        public bool HandleKey(Keys keys, string scope)
        {
            foreach (KeyboardShortcut shortcut in this.shortcuts)
            {
                if (shortcut.Matches(keys)
                    && (shortcut.Scope.Length == 0 || shortcut.Scope == scope || (scope.Length == 0 && !IsTextInputFocused())))
                {
                    this.scriptExecutor.ExecuteCommand(
                        shortcut.Command,
                        shortcut.IsSilent ? CommandExecutionFlags.SilentExecutionMode : CommandExecutionFlags.Default);
                    return true;
                }
            }

            return false;
        }

        private static bool IsTextInputFocused()
        {
            // without a window manager (Xvfb) there may be no active form: take the form holding the focus
            Control control = Form.ActiveForm;
            foreach (Form form in Application.OpenForms)
            {
                if (control == null && form.ContainsFocus)
                {
                    control = form;
                }
            }

            while (control is ContainerControl && ((ContainerControl)control).ActiveControl != null)
            {
                control = ((ContainerControl)control).ActiveControl;
            }

            return control is TextBoxBase;
        }
    }
}
