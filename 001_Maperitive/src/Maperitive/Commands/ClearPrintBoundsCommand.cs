/*
 * A user command, run by the alias clear-print-bounds, that resets the printing bounds parameter
 * it is given and then writes to the command context that the map view is used instead.
 */
using Brejc.Common.Commands;
using Brejc.Common.Tasks;
using Karta.Scripting.Parameters;

namespace Maperitive.Commands
{
	[UserCommand(Alias = ClearPrintBoundsCommand.CommandAlias, Description = "clears the printing/exporting bounds, so that the current map view is used instead")]
	public class ClearPrintBoundsCommand : UserCommandBase
	{
		/// <summary>
		/// The UserCommand attribute above reads its Alias from this constant, so the two cannot
		/// drift apart.
		/// </summary>
		public const string CommandAlias = "clear-print-bounds";

		private readonly PrintingBoundsScriptingParameter boundsScriptingParameter;

		public ClearPrintBoundsCommand(PrintingBoundsScriptingParameter boundsScriptingParameter)
		{
			this.boundsScriptingParameter = boundsScriptingParameter;
		}

		public override void Execute(ITaskExecutionContext context)
		{
			this.boundsScriptingParameter.ResetValue();
			context.Write("Cleared the printing bounds, the map view is used instead");
		}
	}
}
