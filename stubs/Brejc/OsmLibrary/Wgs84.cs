// Stand-in for the missing Brejc.OsmLibrary library: WGS84 helpers (bounds from Web Mercator, geodesic lengths).
using System;
using Brejc.Geometry;

namespace Brejc.OsmLibrary
{
    public static class Wgs84
    {
        private const double EarthRadius = 6378137.0;

        /// <summary>
        /// Gives the bounds in WGS84 degrees; boxes in Web Mercator (3857, 900913) are converted, others are taken as they are.
        /// </summary>
        public static Bounds2 ToWgs84(BoundingBox bbox)
        {
            Bounds2 b = bbox.Bounds;
            if (bbox.Srid != 3857 && bbox.Srid != 900913)
            {
                return b;
            }

            Func<double, double> lon = x => x / EarthRadius * 180.0 / Math.PI;
            Func<double, double> lat = y => ((2 * Math.Atan(Math.Exp(y / EarthRadius))) - (Math.PI / 2)) * 180.0 / Math.PI;
            return new Bounds2(lon(b.MinX), lat(b.MinY), lon(b.MaxX), lat(b.MaxY));
        }

        /// <summary>
        /// Calculates the length in metres of a polyline given in WGS84 degrees (haversine).
        /// </summary>
        public static double Length(IPointD2List points)
        {
            double length = 0;
            for (int i = 1; i < points.PointsCount; i++)
            {
                double lat1 = points.GetY(i - 1) * Math.PI / 180;
                double lat2 = points.GetY(i) * Math.PI / 180;
                double dLat = lat2 - lat1;
                double dLon = (points.GetX(i) - points.GetX(i - 1)) * Math.PI / 180;
                double a = Math.Pow(Math.Sin(dLat / 2), 2) + (Math.Cos(lat1) * Math.Cos(lat2) * Math.Pow(Math.Sin(dLon / 2), 2));
                length += 2 * EarthRadius * Math.Asin(Math.Min(1, Math.Sqrt(a)));
            }

            return length;
        }
    }
}
