/*
 * Implements the set-print-bounds-view command, which makes the current viewport area the printing
 * bounds. It takes the bounds from the parameter when they were explicitly set, otherwise from the
 * map projection. It sets them from the viewport's corners and stores them back.
 */
using Brejc.Common.Commands;
using Brejc.Common.Tasks;
using Brejc.MapProjections;
using Karta.MapControlling;
using Karta.Scripting.Parameters;

namespace Maperitive.Commands
{
	[UserCommand(Alias = SetPrintBoundsViewCommand.CommandAlias, Description = "uses the current map view as the printing/exporting bounds")]
	public class SetPrintBoundsViewCommand : UserCommandBase
	{
		public const string CommandAlias = "set-print-bounds-view";

		private readonly IMapProjectionSystem mapProjection;
		private readonly PrintingBoundsScriptingParameter boundsScriptingParameter;

		public SetPrintBoundsViewCommand(IMainMapContext mainMapContext, PrintingBoundsScriptingParameter boundsScriptingParameter)
		{
			this.mapProjection = mainMapContext.MainMap.MapProjection;
			this.boundsScriptingParameter = boundsScriptingParameter;
		}

		public override void Execute(ITaskExecutionContext context)
		{
			IPrintingBounds printingBounds;
			if (this.boundsScriptingParameter.IsExplicitlySet)
			{
				printingBounds = this.boundsScriptingParameter.FetchPrintingBounds();
			}
			else
			{
				printingBounds = this.mapProjection.CreatePrintingBounds();
			}

			// The corners are the viewport origin and the origin plus the logical size; for
			// example X = 50, Y = 20, width 800 and height 600 give 50, 20, 850, 620.
			printingBounds.SetPrintingBoundsUsingViewBounds(
				this.mapProjection.Viewport.X,
				this.mapProjection.Viewport.Y,
				this.mapProjection.Viewport.X + this.mapProjection.Viewport.LogicalWidth,
				this.mapProjection.Viewport.Y + this.mapProjection.Viewport.LogicalHeight
			);

			this.boundsScriptingParameter.SetValue(printingBounds);
			context.Write("Set the printing bounds to '{0}'", printingBounds.ToBoundsDefinition());
		}
	}
}
