// Stand-in for the missing Brejc.SpatialReferencing library: the SRS registry (WGS84 and Web Mercator) and coordinate transforms.
using System;
using System.Collections.Generic;
using System.Globalization;
using Brejc.Geometry;

namespace Brejc.SpatialReferencing
{
    public interface ISpatialReferenceSystem
    {
        int Srid { get; }

        string Name { get; }
    }

    public interface ISrsRegistry
    {
        ISpatialReferenceSystem GetSrsBySrid(int srid);
    }

    public interface ISrsTransformationService
    {
        PointD2 Transform(double x, double y, int sourceSrid, int destinationSrid);

        BoundingBox TransformBbox(BoundingBox bbox, int destinationSrid);
    }

    public class SpatialReferenceSystem : ISpatialReferenceSystem
    {
        private readonly int srid;
        private readonly string name;

        public SpatialReferenceSystem(int srid, string name)
        {
            this.srid = srid;
            this.name = name;
        }

        public int Srid
        {
            get { return this.srid; }
        }

        public string Name
        {
            get { return this.name; }
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "EPSG:{0} ({1})", this.srid, this.name);
        }
    }

    public static class Srids
    {
        public const int Wgs84 = 4326;
        public const int WebMercator = 3857;
        public const int GoogleMercator = 900913;

        public static bool IsWebMercator(int srid)
        {
            return srid == WebMercator || srid == GoogleMercator;
        }
    }

    // The SRSs the program names: WGS84 (4326) and the spherical (Web) Mercator (3857, also known as 900913).
    public class SrsRegistry : ISrsRegistry
    {
        private readonly Dictionary<int, ISpatialReferenceSystem> systems = new Dictionary<int, ISpatialReferenceSystem>();

        public SrsRegistry()
        {
            this.Register(new SpatialReferenceSystem(Srids.Wgs84, "WGS 84"));
            this.Register(new SpatialReferenceSystem(Srids.WebMercator, "WGS 84 / Pseudo-Mercator"));
            this.Register(new SpatialReferenceSystem(Srids.GoogleMercator, "Google Maps Global Mercator"));
        }

        public ISpatialReferenceSystem GetSrsBySrid(int srid)
        {
            ISpatialReferenceSystem srs;
            if (!this.systems.TryGetValue(srid, out srs))
                throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "Unsupported spatial reference system (SRID={0}).", srid));
            return srs;
        }

        private void Register(ISpatialReferenceSystem srs)
        {
            this.systems.Add(srs.Srid, srs);
        }
    }

    public class SrsTransformationService : ISrsTransformationService
    {
        private readonly ISrsRegistry registry;

        public SrsTransformationService(ISrsRegistry registry)
        {
            this.registry = registry;
        }

        public PointD2 Transform(double x, double y, int sourceSrid, int destinationSrid)
        {
            this.registry.GetSrsBySrid(sourceSrid);
            this.registry.GetSrsBySrid(destinationSrid);

            bool sourceMercator = Srids.IsWebMercator(sourceSrid);
            bool destinationMercator = Srids.IsWebMercator(destinationSrid);
            if (sourceMercator == destinationMercator)
                return new PointD2(x, y);
            if (destinationMercator)
                return SphericalMercator.FromLonLat(x, y);
            return SphericalMercator.ToLonLat(x, y);
        }

        public BoundingBox TransformBbox(BoundingBox bbox, int destinationSrid)
        {
            if (bbox.Srid == destinationSrid || !bbox.IsSet)
                return new BoundingBox(destinationSrid, bbox.Bounds.Clone());

            Bounds2 source = bbox.Bounds;
            PointD2 min = this.Transform(source.MinX, source.MinY, bbox.Srid, destinationSrid);
            PointD2 max = this.Transform(source.MaxX, source.MaxY, bbox.Srid, destinationSrid);
            return new BoundingBox(destinationSrid, new Bounds2(min.X, min.Y, max.X, max.Y));
        }
    }

    // Spherical Mercator (EPSG:3857) formulas on the WGS84 semi-major axis.
    public static class SphericalMercator
    {
        public const double EarthRadius = 6378137.0;
        public const double MaxLatitude = 85.0511287798066;

        public static double HalfCircumference
        {
            get { return Math.PI * EarthRadius; }
        }

        public static PointD2 FromLonLat(double lon, double lat)
        {
            lat = Math.Max(-MaxLatitude, Math.Min(MaxLatitude, lat));
            double x = EarthRadius * lon * Math.PI / 180;
            double y = EarthRadius * Math.Log(Math.Tan(Math.PI / 4 + lat * Math.PI / 360));
            return new PointD2(x, y);
        }

        public static PointD2 ToLonLat(double x, double y)
        {
            double lon = x / EarthRadius * 180 / Math.PI;
            double lat = (2 * Math.Atan(Math.Exp(y / EarthRadius)) - Math.PI / 2) * 180 / Math.PI;
            return new PointD2(lon, lat);
        }
    }

    // Gives code without a chest reach to the SRS registry.
    public static class SrsGate
    {
        private static ISrsRegistry srsRegistry;

        public static ISrsRegistry SrsRegistry
        {
            get { return srsRegistry; }
        }

        public static void AssignSrsRegistry(ISrsRegistry registry)
        {
            srsRegistry = registry;
        }
    }
}
