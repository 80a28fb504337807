// Stand-in for the missing Karta map engine: the event sent when map objects are selected.
using System;
using System.Collections;

namespace Karta.Elements.Analysis
{
    public class ObjectsSelectedEvent
    {
        public ObjectsSelectedEvent(IEnumerable selectedObjects)
        {
            this.SelectedObjects = selectedObjects;
        }

        public IEnumerable SelectedObjects { get; private set; }
    }
}
