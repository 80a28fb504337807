// Stand-in for the missing Karta renderer: the MBTiles (SQLite) tile generation task's interface.
using Brejc.Common.Tasks;

namespace Karta.Services.Tiling.MBTiles
{
    public interface IMBTilesGenerationTask : ITask
    {
        IMap SourceMap { get; set; }

        TileGenerationSettings Settings { get; set; }
    }
}
