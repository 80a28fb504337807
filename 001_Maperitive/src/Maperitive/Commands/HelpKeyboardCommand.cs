using Brejc.Common.Commands;
using Brejc.Common.Tasks;
using Brejc.Geometry;
using Deska.Infrastructure;

namespace Maperitive.Commands
{
    /// <summary>
	/// Command for displaying a list of keyboard shortcuts.
	/// </summary>
	[UserCommand(Alias = CommandAlias, Description = "displays a list of all Maperitive keyboard shortcuts")]
	public class HelpKeyboardCommand : UserCommandBase
	{
	    /// <summary>
	    /// Command alias.
	    /// </summary>
	    public const string CommandAlias = "help-keyboard";

	    private readonly IKeyboardHandler keyboardHandler;

	    /// <summary>
	    /// Initializes a new instance of the <see cref="HelpKeyboardCommand"/> class.
	    /// </summary>
	    /// <param name="keyboardHandler">The keyboard handler.</param>
	    public HelpKeyboardCommand(IKeyboardHandler keyboardHandler)
		{
	        this.keyboardHandler = keyboardHandler;
		}
		
		/// <inheritdoc />
		public override void Execute(ITaskExecutionContext context)
		{
            // Writes one line per shortcut: the keys, the scope, then the bound command.
            foreach (KeyboardShortcut shortcut in this.keyboardHandler.Shortcuts)
            {
                context.Write("{0} ({1}): {2}",
                              shortcut.KeysToString(),
                              shortcut.Scope.Length > 0 ? shortcut.Scope : "global",
                              shortcut.Command);
            }
		}
	}
}
