// Stand-in for the missing Karta map engine: the map element that stands for placed geometry or printing bounds, so that they can be selected.
using System;
using System.Collections.Generic;
using Brejc.Geometry;
using Deska.Texo.Menus;

namespace Karta.Elements
{
    public class BoundsMapElement : ITouchableMapElement
    {
        private readonly Func<IGeometryBounds> fetchBounds;

        /// <param name="fetchBounds">Fetches the bounds as they are now (they change when the bounds are set again).</param>
        public BoundsMapElement(Func<IGeometryBounds> fetchBounds)
        {
            this.fetchBounds = fetchBounds;
        }

        public IGeometryBounds ElementGeoBounds
        {
            get { return this.fetchBounds(); }
        }

        public IEnumerable<MenuItem> ListElementMenuItems()
        {
            return new MenuItem[0];
        }
    }
}
