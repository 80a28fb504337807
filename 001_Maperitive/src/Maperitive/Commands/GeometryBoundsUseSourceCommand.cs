/*
 * Implements the geo-bounds-use-source command, which locks the shared geometry-bounds parameter
 * to the bounding box of one map source. The source is looked up by user index. Its box is
 * transformed into the map's SRID by the SRS transformation service, and the result is stored as
 * rectangular geometry bounds carrying the transformed box's SRID. An unknown index or a source
 * without a set box ends in a CommandExecutionException.
 */
using Brejc.Common.Commands;
using Brejc.Common.Tasks;
using Brejc.Geometry;
using Brejc.SpatialReferencing;
using Karta.MapControlling;
using Karta.Scripting;
using Karta.Scripting.Parameters;

namespace Maperitive.Commands
{
	[UserCommand(Alias = GeometryBoundsUseSourceCommand.CommandAlias, Description = "locks the geometry bounds to the bounds of a specific map source", HelpLink = "GeometryBoundsUseSource")]
	public class GeometryBoundsUseSourceCommand : UserCommandBase
	{
		public const string CommandAlias = "geo-bounds-use-source";

		private readonly Karta.IMap map;
		private readonly GeometryBoundsScriptingParameter boundsScriptingParameter;
		private readonly ISrsTransformationService srsTransformationService;
		private int sourceIndex;

		public GeometryBoundsUseSourceCommand(IMainMapContext mainMapContext, GeometryBoundsScriptingParameter boundsScriptingParameter, ISrsTransformationService srsTransformationService)
		{
			this.map = mainMapContext.MainMap;
			this.boundsScriptingParameter = boundsScriptingParameter;
			this.srsTransformationService = srsTransformationService;
		}

		/// <summary>
		/// The argument is typed to the map data layer registry parameter, which is the parameter
		/// add-web-map fills with the index of the layer it adds.
		/// </summary>
		[UserCommandArgument(Name = "index", Description = "source index", ParameterType = typeof(IMapDataLayerRegistryParameter))]
		public int SourceIndex
		{
			get
			{
				return this.sourceIndex;
			}

			set
			{
				this.sourceIndex = value;
			}
		}

		public override void Execute(ITaskExecutionContext context)
		{
			try
			{
				Karta.IMapDataLayer dataSource = this.map.GetUserLayerByIndex(this.SourceIndex);
				
				BoundingBox bbox = dataSource.BoundingBox;
				
				// A null box and a box whose IsSet is false are both rejected, before any
				// transformation is attempted.
				if (bbox == null || !bbox.IsSet)
				{
					throw new CommandExecutionException("Cannot lock bounds to map source {0}. The map source does not have any bounds", dataSource);
				}

				// The box is transformed so that the stored bounds are in the map's own spatial
				// reference, whatever reference the source uses.
				BoundingBox transformedBbox = this.srsTransformationService.TransformBbox(bbox, this.map.Srid);

				this.boundsScriptingParameter.SetValue(new RectangularGeometryBounds(transformedBbox.Srid, transformedBbox.Bounds));
				// The message shows the source's original, untransformed bounds, not the stored
				// ones.
				context.Write("Bounds were locked to source {0}: {1}", dataSource, bbox.Bounds);
			}
			catch (System.Collections.Generic.KeyNotFoundException)
			{
				throw new CommandExecutionException("There is no map source with an index {0}", this.SourceIndex);
			}
		}
	}
}
