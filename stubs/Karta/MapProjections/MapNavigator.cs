// Stand-in for the missing Karta map engine (written with the Brejc.MapProjections stand-in): moving and zooming the map view.
using System;
using Brejc.Geometry;
using Brejc.MapProjections;
using Brejc.SpatialReferencing;
using Karta.MapProjections.WebMercator;

namespace Karta.MapProjections
{
    // Points and areas are in WGS84 lon/lat (the map's SRID); the zoom factor is the zoom level.
    public class MapNavigator : IMapNavigator
    {
        public const double MetersPerInch = 0.0254;

        private readonly WebMercatorProjection projection;

        public MapNavigator(WebMercatorProjection projection)
        {
            this.projection = projection;
        }

        public double ZoomFactor
        {
            get { return this.projection.Zoom; }
        }

        public void CenterMapOnPoint(IPointD2 point)
        {
            this.CenterMapOnPoint(point, this.projection.Zoom);
        }

        public void CenterMapOnPoint(IPointD2 point, double zoomFactor)
        {
            PointD2 m = SphericalMercator.FromLonLat(point.X, point.Y);
            this.projection.SetView(m.X, m.Y, zoomFactor);
        }

        public void SetZoom(double zoomFactor)
        {
            PointD2 center = this.projection.Center;
            this.projection.SetView(center.X, center.Y, zoomFactor);
        }

        public void ZoomBy(double factor)
        {
            this.SetZoom(this.projection.Zoom * factor);
        }

        // Centers the view on the area and zooms so that the area, inflated by the factor, fits the view.
        public void ZoomToArea(Bounds2 area, float inflateFactor)
        {
            PointD2 min = SphericalMercator.FromLonLat(area.MinX, area.MinY);
            PointD2 max = SphericalMercator.FromLonLat(area.MaxX, area.MaxY);
            double width = Math.Abs(max.X - min.X) * inflateFactor;
            double height = Math.Abs(max.Y - min.Y) * inflateFactor;
            double zoom = this.projection.Zoom;
            if (width > 0 || height > 0)
            {
                double mpp = Math.Max(
                    width / Math.Max(this.projection.Viewport.LogicalWidth, 1),
                    height / Math.Max(this.projection.Viewport.LogicalHeight, 1));
                zoom = WebMercatorProjection.ZoomForMetersPerPixel(mpp);
            }

            this.projection.SetView((min.X + max.X) / 2, (min.Y + max.Y) / 2, zoom);
        }

        // Moves the view by fractions of its size: x = 1 moves it one whole view to the right, y = 1 one whole view down.
        public void MoveByScreen(double? screenFractionX, double? screenFractionY)
        {
            double mpp = this.projection.MetersPerPixel;
            PointD2 center = this.projection.Center;
            this.projection.SetView(
                center.X + (screenFractionX ?? 0) * this.projection.Viewport.LogicalWidth * mpp,
                center.Y - (screenFractionY ?? 0) * this.projection.Viewport.LogicalHeight * mpp,
                this.projection.Zoom);
        }

        // The map scale (1 : scale) at the view center for a display of the given pixels per inch.
        public double GetMapScale(double ppi)
        {
            return this.GroundMetersPerPixel() * ppi / MetersPerInch;
        }

        public void SetMapScale(double mapScale, double ppi)
        {
            double groundMetersPerPixel = mapScale * MetersPerInch / ppi;
            double latitude = this.projection.CenterLonLat.Y * Math.PI / 180;
            this.SetZoom(WebMercatorProjection.ZoomForMetersPerPixel(groundMetersPerPixel / Math.Cos(latitude)));
        }

        private double GroundMetersPerPixel()
        {
            double latitude = this.projection.CenterLonLat.Y * Math.PI / 180;
            return this.projection.MetersPerPixel * Math.Cos(latitude);
        }
    }
}
