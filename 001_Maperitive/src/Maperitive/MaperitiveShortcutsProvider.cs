/*
 * Registers the application's fixed keyboard shortcuts, each binding a key combination or a
 * character to a line of command text. Function keys toggle layout settings or step through search
 * results, Ctrl combinations run file and map commands, and plain keys zoom and pan the map.
 */
namespace Maperitive
{
    using System.Globalization;
    using System.Windows.Forms;
    using Deska.Infrastructure;

    /// <summary>
    /// Provides static keyboard shortcuts.
    /// </summary>
    public class MaperitiveShortcutsProvider : IKeyboardShortcutsProvider
    {
        /// <summary>
        /// The command prompt focus shortcut keys.
        /// </summary>
        public const Keys CommandPromptFocusShortcutKeys = Keys.Control | Keys.Enter;

        /// <summary>
        /// Registers the shortcuts.
        /// </summary>
        /// <param name="keyboardHandler">The keyboard handler.</param>
        public void RegisterShortcuts(IKeyboardHandler keyboardHandler)
        {
            // Builds command text such as "toggle-setting name=gui.fullscreen". The third
            // constructor argument is empty for these shortcuts and "map" for the map-navigation
            // shortcuts below.
            var shortcutAssistant = string.Format(CultureInfo.InvariantCulture, "{0} name={1}", "toggle-setting", "gui.layout.assistant.visible");
            var shortcutProps = string.Format(CultureInfo.InvariantCulture, "{0} name={1}", "toggle-setting", "gui.layout.properties.visible");
            var shortcutFullScreen = string.Format(CultureInfo.InvariantCulture, "{0} name={1}", "toggle-setting", "gui.fullscreen");
            // F1, F4 and F11 toggle the assistant, properties and full-screen settings; every
            // function-key shortcut here is marked Silent().
            keyboardHandler.RegisterShortcut(new KeyboardShortcut(Keys.F1, shortcutAssistant, string.Empty).Silent());
            keyboardHandler.RegisterShortcut(new KeyboardShortcut(Keys.F3, "find-next", string.Empty).Silent());
            // Adding Shift to F3 with a bitwise OR gives the reverse search.
            keyboardHandler.RegisterShortcut(new KeyboardShortcut(Keys.F3 | Keys.Shift, "find-prev", string.Empty).Silent());
            keyboardHandler.RegisterShortcut(new KeyboardShortcut(Keys.F4, shortcutProps, string.Empty).Silent());
            keyboardHandler.RegisterShortcut(new KeyboardShortcut(Keys.F11, shortcutFullScreen, string.Empty).Silent());
            
            // Ctrl+A is the only Ctrl shortcut bound with "map" as its third argument; the others
            // pass an empty string.
            keyboardHandler.RegisterShortcut(new KeyboardShortcut(Keys.A | Keys.Control, "zoom-all", "map"));
            keyboardHandler.RegisterShortcut(new KeyboardShortcut(Keys.C | Keys.Shift | Keys.Control, "generate-contours", string.Empty));
            keyboardHandler.RegisterShortcut(new KeyboardShortcut(Keys.D | Keys.Shift | Keys.Control, "download-osm-overpass", string.Empty));
            keyboardHandler.RegisterShortcut(new KeyboardShortcut(Keys.E | Keys.Control, "export-bitmap", string.Empty));
            keyboardHandler.RegisterShortcut(new KeyboardShortcut(Keys.H | Keys.Control, "go-home", string.Empty));
            keyboardHandler.RegisterShortcut(new KeyboardShortcut(Keys.M | Keys.Control, "focus-map", string.Empty));
            keyboardHandler.RegisterShortcut(new KeyboardShortcut(Keys.N | Keys.Control, "clear-map", string.Empty));
            keyboardHandler.RegisterShortcut(new KeyboardShortcut(Keys.O | Keys.Control, "open-sources", string.Empty));
            keyboardHandler.RegisterShortcut(new KeyboardShortcut(Keys.Q | Keys.Control, "exit", string.Empty));
            keyboardHandler.RegisterShortcut(new KeyboardShortcut(Keys.R | Keys.Control, "reload-ruleset", string.Empty));
            // Ctrl+Shift+R is a different combination from Ctrl+R, so reloading the ruleset and
            // opening a script don't clash.
            keyboardHandler.RegisterShortcut(new KeyboardShortcut(Keys.R | Keys.Shift | Keys.Control, "open-script", string.Empty));

            // Character shortcuts: both '+' and '=' run zoom-in.
            keyboardHandler.RegisterShortcut(new KeyboardShortcut('+', "zoom-in", "map").Silent());
            keyboardHandler.RegisterShortcut(new KeyboardShortcut('=', "zoom-in", "map").Silent());
            keyboardHandler.RegisterShortcut(new KeyboardShortcut('-', "zoom-out", "map").Silent());
            // The arrow keys run move-screen-pos with a step of 0.1 on x or y, and Left and Up use
            // the negative value.
            keyboardHandler.RegisterShortcut(new KeyboardShortcut(Keys.Left, "move-screen-pos x=-0.1", "map").Silent());
            keyboardHandler.RegisterShortcut(new KeyboardShortcut(Keys.Right, "move-screen-pos x=0.1", "map").Silent());
            keyboardHandler.RegisterShortcut(new KeyboardShortcut(Keys.Up, "move-screen-pos y=-0.1", "map").Silent());
            keyboardHandler.RegisterShortcut(new KeyboardShortcut(Keys.Down, "move-screen-pos y=0.1", "map").Silent());

            // Uses the public constant Ctrl+Enter, so other code can refer to the same combination
            // for focusing the prompt.
            keyboardHandler.RegisterShortcut(new KeyboardShortcut(MaperitiveShortcutsProvider.CommandPromptFocusShortcutKeys, "prompt", string.Empty).Silent());
        }
    }
}
