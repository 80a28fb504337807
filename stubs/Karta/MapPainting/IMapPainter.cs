// Stand-in for the missing Karta renderer: paints a whole map (its layers' slots, by painting cycle) with a painter.
using Brejc.Common.Tasks;
using Karta.Painting;

namespace Karta.MapPainting
{
    public interface IMapPainter
    {
        void PaintMap(IMap map, IPainter painter, ITaskExecutionContext taskExecutionContext, MapRenderingSettings settings);
    }
}
