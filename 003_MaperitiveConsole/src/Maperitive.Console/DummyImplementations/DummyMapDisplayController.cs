// The console has no mouse or keyboard on a map: nothing is ever selected.
using Karta;
using Karta.MapControlling;

namespace Maperitive.Console.DummyImplementations
{
    public class DummyMapDisplayController : IMapDisplayController
    {
        public bool IsMapElementSelectedAndHovering
        {
            get { return false; }
        }

        public ITouchableMapElement SelectedMapElement
        {
            get { return null; }
        }

        public void SelectMapElement(ITouchableMapElement element)
        {
        }

        public void RaiseRightMouseClickEvent()
        {
        }
    }
}
