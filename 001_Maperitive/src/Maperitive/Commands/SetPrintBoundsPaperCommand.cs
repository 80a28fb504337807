/*
 * Implements the set-print-bounds-paper command, which fixes the printing bounds to the paper
 * stored in the "print.paper" user setting at a given map scale and center. Without a scale
 * argument it uses the scale the projection's navigator reports for the current view. Without a
 * center it uses the unprojected middle of the viewport. The bounds come from the parameter when
 * explicitly set, otherwise from the projection, and are written back after the change.
 */
using Brejc.Cartography.Printing;
using Brejc.Common.Commands;
using Brejc.Common.Props;
using Brejc.Common.Tasks;
using Brejc.Geometry;
using Brejc.MapProjections;
using Karta.MapControlling;
using Karta.Scripting.Parameters;

namespace Maperitive.Commands
{
	[UserCommand(Alias = SetPrintBoundsPaperCommand.CommandAlias, Description = "sets the printing/exporting bounds using a fixed paper size")]
	public class SetPrintBoundsPaperCommand : UserCommandBase
	{
		public const string CommandAlias = "set-print-bounds-paper";

		private readonly IMapProjectionSystem mapProjection;
		private readonly PrintingBoundsScriptingParameter boundsScriptingParameter;
		private readonly IUserSettings userSettings;

		public SetPrintBoundsPaperCommand(IMainMapContext mainMapContext, PrintingBoundsScriptingParameter boundsScriptingParameter, IUserSettings userSettings)
		{
			// The projection is captured once, in the constructor; Execute and the helpers all use
			// this same object.
			this.mapProjection = mainMapContext.MainMap.MapProjection;
			this.boundsScriptingParameter = boundsScriptingParameter;
			this.userSettings = userSettings;
		}

		[UserCommandArgument(Name = "map-scale", Description = "specifies the map scale to use (optional)")]
		public double? MapScale { get; set; }

		[UserCommandArgument(Name = "center", Description = "specifies the center of the map (x,y) (optional)", Optional = true)]
		public PointD2? MapCenter { get; set; }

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

			SetFixedPaperBounds(printingBounds);

			this.boundsScriptingParameter.SetValue(printingBounds);
			context.Write("Set the printing bounds to '{0}'", printingBounds.ToBoundsDefinition());
		}

		private void SetFixedPaperBounds(IPrintingBounds printingBounds)
		{
			Paper paper = this.userSettings.Get<Paper>("print.paper");

			double mapScale;
			if (this.MapScale != null)
			{
				mapScale = this.MapScale.Value;
			}
			else
			{
				mapScale = GetCurrentMapScale();
			}
			// MapCenter is a nullable struct, so GetValueOrDefault only unwraps the value that was
			// given.
			PointD2 center = this.MapCenter != null ? this.MapCenter.GetValueOrDefault() : GetCurrentMapCenter();

			printingBounds.SetPaperAndMapScale(paper, mapScale, center);
		}

		private PointD2 GetCurrentMapCenter()
		{
			// The centre is taken in viewport coordinates before unprojecting; for example X = 100
			// and LogicalWidth = 800 give a client centre X of 500.
			float clientCenterX = this.mapProjection.Viewport.X + this.mapProjection.Viewport.LogicalWidth / 2;
			float clientCenterY = this.mapProjection.Viewport.Y + this.mapProjection.Viewport.LogicalHeight / 2;
			// Unproject turns the client point into a point of the map's coordinate system, which
			// SetPaperAndMapScale receives as the center.
			return this.mapProjection.Unproject(new PointF2(clientCenterX, clientCenterY));
		}

		private double GetCurrentMapScale()
		{
			return this.mapProjection.CreateNavigator().GetMapScale(100);
		}
	}
}
