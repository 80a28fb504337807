/*
 * Implements the set-geo-bounds command, which writes a bounds value into the shared
 * geometry-bounds parameter and echoes that value in serialized form.
 */
using Brejc.Common.Commands;
using Brejc.Common.Tasks;
using Brejc.Geometry;
using Karta.MapControlling;
using Karta.Scripting.Parameters;

namespace Maperitive.Commands
{
	[UserCommand(Alias = SetGeometryBoundsCommand.CommandAlias, Description = "sets the geometry bounds to a specific value", HelpLink = "SetGeometryBounds")]
	public class SetGeometryBoundsCommand : UserCommandBase
	{
		public const string CommandAlias = "set-geo-bounds";

		private readonly Karta.IMap map;
		private readonly GeometryBoundsScriptingParameter boundsScriptingParameter;

		public SetGeometryBoundsCommand(IMainMapContext mainMapContext, GeometryBoundsScriptingParameter boundsScriptingParameter)
		{
			this.map = mainMapContext.MainMap;
			this.boundsScriptingParameter = boundsScriptingParameter;
		}

		[UserCommandArgument(Optional = true)]
		public IGeometryBounds Bounds { get; set; }

		public override void Execute(ITaskExecutionContext context)
		{
			// When no bounds argument is given, the map projection's clipping bounds are used
			// instead. They are written back into the Bounds property, so the stored value and the
			// echoed value are always the same object.
			if (this.Bounds == null)
			{
				this.Bounds = this.map.MapProjection.GetMapClippingBounds();
			}

			this.boundsScriptingParameter.SetValue(this.Bounds);
			context.Write("Setting the geometry bounds to {0}", this.Bounds.SerializeToString());
		}
	}
}
