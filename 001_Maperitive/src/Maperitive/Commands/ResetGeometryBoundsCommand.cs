/*
 * A user command, run by the alias reset-geo-bounds, that resets the geometry bounds parameter it
 * is given and then writes to the command context that the map view is used instead.
 */
using Brejc.Common.Commands;
using Brejc.Common.Tasks;
using Karta.Scripting.Parameters;

namespace Maperitive.Commands
{
	[UserCommand(Alias = ResetGeometryBoundsCommand.CommandAlias, Description = "clears the geometry bounds, so that the current map view is used instead")]
	public class ResetGeometryBoundsCommand : UserCommandBase
	{
		/// <summary>
		/// The UserCommand attribute above reads its Alias from this constant, so the two cannot
		/// drift apart.
		/// </summary>
		public const string CommandAlias = "reset-geo-bounds";

		private readonly GeometryBoundsScriptingParameter boundsScriptingParameter;

		public ResetGeometryBoundsCommand(GeometryBoundsScriptingParameter boundsScriptingParameter)
		{
			this.boundsScriptingParameter = boundsScriptingParameter;
		}

		public override void Execute(ITaskExecutionContext context)
		{
			this.boundsScriptingParameter.ResetValue();
			context.Write("Cleared the geometry bounds, the map view is used instead");
		}
	}
}
