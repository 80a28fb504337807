// Stand-in for the missing Brejc.Cartography library: the projection, navigator and viewport built for printing or exporting.
using Brejc.MapProjections;

namespace Brejc.Cartography
{
    public class PrintingProjectionData
    {
        public PrintingProjectionData(IMapProjectionSystem projection)
        {
            this.Projection = projection;
            this.Navigator = projection.CreateNavigator();
        }

        public IMapProjectionSystem Projection { get; private set; }

        public IMapNavigator Navigator { get; private set; }

        public IMapViewport Viewport
        {
            get { return this.Projection.Viewport; }
        }
    }
}
