// Stand-in for the missing Karta map engine (written with the Brejc.MapProjections stand-in): the Web Mercator map projection.
using System;
using System.Collections.Generic;
using Brejc.Cartography;
using Brejc.Geometry;
using Brejc.Geometry.Algorithms.Polylines.Simplification;
using Brejc.MapProjections;
using Brejc.SpatialReferencing;

namespace Karta.MapProjections.WebMercator
{
    // Shows the map (WGS84 lon/lat) in the spherical Mercator projection (EPSG:3857) at a zoom level:
    // at zoom z the whole world is 256 * 2^z logical pixels wide; the map center sits in the middle of the viewport.
    public class WebMercatorProjection : IMapProjectionSystem
    {
        public const double TileSize = 256;
        public const double MinZoom = 0;
        public const double MaxZoom = 30;

        private readonly IMapViewport viewport;
        private readonly MapObserver observer;
        private double centerX;
        private double centerY;
        private double zoom;

        public WebMercatorProjection(IMapViewport viewport)
        {
            this.viewport = viewport;
            this.observer = new MapObserver(this);
            this.zoom = 1;
        }

        public event EventHandler MapProjectionParametersChanged;

        public int MapSrid
        {
            get { return Srids.WebMercator; }
        }

        public IMapViewport Viewport
        {
            get { return this.viewport; }
        }

        public IMapObserver Observer
        {
            get { return this.observer; }
        }

        public double Zoom
        {
            get { return this.zoom; }
        }

        // The map center in Mercator metres.
        public PointD2 Center
        {
            get { return new PointD2(this.centerX, this.centerY); }
        }

        public PointD2 CenterLonLat
        {
            get { return SphericalMercator.ToLonLat(this.centerX, this.centerY); }
        }

        // Mercator metres per logical pixel.
        public double MetersPerPixel
        {
            get { return 2 * SphericalMercator.HalfCircumference / (TileSize * Math.Pow(2, this.zoom)); }
        }

        public static double ZoomForMetersPerPixel(double metersPerPixel)
        {
            return Math.Log(2 * SphericalMercator.HalfCircumference / (TileSize * metersPerPixel), 2);
        }

        public void SetView(double mercatorX, double mercatorY, double zoomLevel)
        {
            double limit = SphericalMercator.HalfCircumference;
            this.centerX = Math.Max(-limit, Math.Min(limit, mercatorX));
            this.centerY = Math.Max(-limit, Math.Min(limit, mercatorY));
            this.zoom = Math.Max(MinZoom, Math.Min(MaxZoom, zoomLevel));
            if (this.MapProjectionParametersChanged != null)
                this.MapProjectionParametersChanged(this, EventArgs.Empty);
        }

        public IMapNavigator CreateNavigator()
        {
            return new MapNavigator(this);
        }

        public IPrintingBounds CreatePrintingBounds()
        {
            return new WebMercatorPrintingBounds(this);
        }

        public IMapProjection GetProjectionForSrid(int srid)
        {
            return new SridProjection(this, srid);
        }

        public PointF2 Project(IPointD2 point)
        {
            PointD2 m = SphericalMercator.FromLonLat(point.X, point.Y);
            return this.ProjectMercator(m.X, m.Y);
        }

        public IPointF2List Project(IPointD2List points)
        {
            return this.GetProjectionForSrid(Srids.Wgs84).Project(points);
        }

        public PointD2 Unproject(IPointF2 viewPoint)
        {
            PointD2 m = this.UnprojectToMercator(viewPoint.X, viewPoint.Y);
            return SphericalMercator.ToLonLat(m.X, m.Y);
        }

        public PointF2 ProjectMercator(double x, double y)
        {
            double mpp = this.MetersPerPixel;
            return new PointF2(
                (float)(this.viewport.X + this.viewport.LogicalWidth / 2 + (x - this.centerX) / mpp),
                (float)(this.viewport.Y + this.viewport.LogicalHeight / 2 - (y - this.centerY) / mpp));
        }

        public PointD2 UnprojectToMercator(double viewX, double viewY)
        {
            double mpp = this.MetersPerPixel;
            return new PointD2(
                this.centerX + (viewX - this.viewport.X - this.viewport.LogicalWidth / 2) * mpp,
                this.centerY - (viewY - this.viewport.Y - this.viewport.LogicalHeight / 2) * mpp);
        }

        // The visible area in Mercator metres.
        public Bounds2 ViewMercatorBounds
        {
            get
            {
                PointD2 topLeft = this.UnprojectToMercator(this.viewport.X, this.viewport.Y);
                PointD2 bottomRight = this.UnprojectToMercator(this.viewport.X + this.viewport.LogicalWidth, this.viewport.Y + this.viewport.LogicalHeight);
                return new Bounds2(topLeft, bottomRight);
            }
        }

        // The visible area in WGS84 lon/lat.
        public Bounds2 ViewLonLatBounds
        {
            get
            {
                Bounds2 m = this.ViewMercatorBounds;
                return new Bounds2(SphericalMercator.ToLonLat(m.MinX, m.MinY), SphericalMercator.ToLonLat(m.MaxX, m.MaxY));
            }
        }

        public IGeometryBounds GetMapClippingBounds()
        {
            return new RectangularGeometryBounds(Srids.Wgs84, this.ViewLonLatBounds);
        }

        public IList<MapProjectionParameter> FetchProjectionParameters(IMapObserver observer)
        {
            PointD2 center = this.CenterLonLat;
            return ListParameters(center.X, center.Y, this.zoom);
        }

        public IList<MapProjectionParameter> FetchProjectionParametersForViewPoint(IMapObserver observer, IPointF2 viewPoint)
        {
            PointD2 point = this.Unproject(viewPoint);
            return ListParameters(point.X, point.Y, this.zoom);
        }

        private static IList<MapProjectionParameter> ListParameters(double lon, double lat, double zoomLevel)
        {
            return new List<MapProjectionParameter>
            {
                new MapProjectionParameter("longitude", "lon", lon, "F6"),
                new MapProjectionParameter("latitude", "lat", lat, "F6"),
                new MapProjectionParameter("zoom", "zoom", zoomLevel, "F2"),
            };
        }
    }

    // Projects coordinates of one SRID (WGS84 or Web Mercator) onto the view of a Web Mercator projection.
    public class SridProjection : IMapProjection
    {
        private static readonly DouglasPeuckerLineSimplifier Simplifier = new DouglasPeuckerLineSimplifier();
        private readonly WebMercatorProjection projection;
        private readonly int srid;

        public SridProjection(WebMercatorProjection projection, int srid)
        {
            if (srid != Srids.Wgs84 && !Srids.IsWebMercator(srid))
                throw new ArgumentException("Unsupported SRID " + srid + ": only 4326 and 3857 are known.", "srid");
            this.projection = projection;
            this.srid = srid;
        }

        public int Srid
        {
            get { return this.srid; }
        }

        public PointF2 Project(IPointD2 point)
        {
            PointD2 m = this.ToMercator(point.X, point.Y);
            return this.projection.ProjectMercator(m.X, m.Y);
        }

        public IPointF2List Project(IPointD2List points)
        {
            int count = points.PointsCount;
            PointF2Array result = new PointF2Array(count);
            double mpp = this.projection.MetersPerPixel;
            PointD2 center = this.projection.Center;
            IMapViewport viewport = this.projection.Viewport;
            double viewCenterX = viewport.X + viewport.LogicalWidth / 2;
            double viewCenterY = viewport.Y + viewport.LogicalHeight / 2;
            for (int i = 0; i < count; i++)
            {
                PointD2 m = this.ToMercator(points.GetX(i), points.GetY(i));
                result.SetPoint(i, (float)(viewCenterX + (m.X - center.X) / mpp), (float)(viewCenterY - (m.Y - center.Y) / mpp));
            }

            return result;
        }

        public IPointF2List Project(IPointD2List points, double tolerance)
        {
            return Simplifier.SimplifyPolyline(this.Project(points), tolerance);
        }

        public bool IsHidden(Bounds2 bounds)
        {
            PointD2 min = this.ToMercator(bounds.MinX, bounds.MinY);
            PointD2 max = this.ToMercator(bounds.MaxX, bounds.MaxY);
            return !this.projection.ViewMercatorBounds.Intersects(new Bounds2(min, max));
        }

        private PointD2 ToMercator(double x, double y)
        {
            return this.srid == Srids.Wgs84 ? SphericalMercator.FromLonLat(x, y) : new PointD2(x, y);
        }
    }
}
