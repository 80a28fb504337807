// Stand-in for the missing Karta map engine: the controller of the map display (mouse, selection).
using System;

namespace Karta.MapControlling
{
    public class MapDisplayController : IMapDisplayController
    {
        public bool IsMapElementSelectedAndHovering
        {
            get { return this.SelectedMapElement != null; }
        }

        public ITouchableMapElement SelectedMapElement { get; private set; }

        public void SelectMapElement(ITouchableMapElement element)
        {
            this.SelectedMapElement = element;
        }

        public void RaiseRightMouseClickEvent()
        {
        }
    }
}
