/*
 * Implements the set-print-bounds-geo command, which sets the shared printing bounds from a
 * geometry bounds argument. It reuses the bounds already held by the parameter when they were
 * explicitly set, or otherwise creates new ones from the map projection. It then sets them from
 * the rectangle and stores them back.
 */
using Brejc.Common.Commands;
using Brejc.Common.Tasks;
using Brejc.Geometry;
using Brejc.MapProjections;
using Karta.MapControlling;
using Karta.MapProjections.WebMercator;
using Karta.Scripting.Parameters;

namespace Maperitive.Commands
{
	[UserCommand(Alias = SetPrintBoundsGeoCommand.CommandAlias, Description = "sets the printing/exporting bounds using geometry bounds")]
	public class SetPrintBoundsGeoCommand : UserCommandBase
	{
		public const string CommandAlias = "set-print-bounds-geo";

		private readonly Karta.IMap map;
		private readonly PrintingBoundsScriptingParameter boundsScriptingParameter;

		public SetPrintBoundsGeoCommand(IMainMapContext mainMapContext, PrintingBoundsScriptingParameter boundsScriptingParameter)
		{
			this.map = mainMapContext.MainMap;
			this.boundsScriptingParameter = boundsScriptingParameter;
		}

		[UserCommandArgument]
		public IGeometryBounds Bounds { get; set; }

		public override void Execute(ITaskExecutionContext context)
		{
			WebMercatorPrintingBounds printingBounds;
			if (this.boundsScriptingParameter.IsExplicitlySet)
			{
				// Both branches cast to WebMercatorPrintingBounds, so the command relies on the
				// printing bounds being of that type.
				printingBounds = (WebMercatorPrintingBounds)this.boundsScriptingParameter.FetchPrintingBounds();
			}
			else
			{
				printingBounds = (WebMercatorPrintingBounds)this.map.MapProjection.CreatePrintingBounds();
			}

			// The argument is cast to RectangularGeometryBounds, so bounds of any other kind fail
			// with an invalid cast.
			printingBounds.SetBoundsUsingRectangularGeometryBounds((RectangularGeometryBounds)this.Bounds);

			this.boundsScriptingParameter.SetValue(printingBounds);
			context.Write("Set the printing bounds to '{0}'", printingBounds.ToBoundsDefinition());
		}
	}
}
