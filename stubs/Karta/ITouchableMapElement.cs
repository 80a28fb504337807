// Stand-in for the missing Karta map engine: a map element the user can touch (select) on the display.
using System;
using System.Collections.Generic;
using Brejc.Geometry;
using Deska.Texo.Menus;

namespace Karta
{
    public interface ITouchableMapElement
    {
        IGeometryBounds ElementGeoBounds { get; }

        IEnumerable<MenuItem> ListElementMenuItems();
    }
}
