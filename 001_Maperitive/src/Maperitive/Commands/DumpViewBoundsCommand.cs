/*
 * Writes the map view's current bounds, read from the injected MapObserver, to the command log as
 * one line of minimum and maximum X and Y.
 */
using Brejc.Common.Commands;
using Brejc.Common.Tasks;
using Brejc.Geometry;
using Karta.MapProjections;

namespace Maperitive.Commands
{
	/// <summary>
	/// Dumps the map's current view bounds to the command log.
	/// </summary>
	[UserCommand(Alias = "dump-bounds", Description = "dumps the map view bounds to the command log")]
	public class DumpViewBoundsCommand : UserCommandBase
	{
		private readonly MapObserver mapObserver;

		public DumpViewBoundsCommand(MapObserver mapObserver)
		{
			this.mapObserver = mapObserver;
		}

		public override void Execute(ITaskExecutionContext context)
		{
			Bounds2 mapBounds = this.mapObserver.MapBounds;
			context.Write("minX = {0}, minY = {1}, maxX = {2}, maxY = {3}", mapBounds.MinX, mapBounds.MinY, mapBounds.MaxX, mapBounds.MaxY);
		}
	}
}
