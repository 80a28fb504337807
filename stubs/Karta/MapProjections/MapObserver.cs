// Stand-in for the missing Karta map engine (written with the Brejc.MapProjections stand-in): what the map view shows.
using System;
using System.Globalization;
using Brejc.Geometry;
using Brejc.MapProjections;
using Karta.MapProjections.WebMercator;

namespace Karta.MapProjections
{
    // Parameters: 0 = center longitude, 1 = center latitude, 2 = zoom level.
    public class MapObserver : IMapObserver
    {
        private readonly WebMercatorProjection projection;

        public MapObserver(WebMercatorProjection projection)
        {
            this.projection = projection;
        }

        // The visible area in WGS84 lon/lat.
        public Bounds2 MapBounds
        {
            get { return this.projection.ViewLonLatBounds; }
        }

        public T GetParameter<T>(int parameterIndex)
        {
            PointD2 center = this.projection.CenterLonLat;
            double[] values = { center.X, center.Y, this.projection.Zoom };
            return (T)Convert.ChangeType(values[parameterIndex], typeof(T), CultureInfo.InvariantCulture);
        }

        public double GetZoom()
        {
            return this.projection.Zoom;
        }
    }
}
