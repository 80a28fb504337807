// The console has no map window: a map display that does nothing.
using Karta;

namespace Maperitive.Console.DummyImplementations
{
    public class DummyMapDisplay : IMapDisplay
    {
        public bool Focus()
        {
            return false;
        }

        public void RefreshDisplay()
        {
        }

        public void SetMapPainter(string painterId)
        {
        }
    }
}
