// Stand-in for the missing Karta map engine (written with the Brejc.MapProjections stand-in): printing bounds in the Web Mercator projection.
using System;
using System.Globalization;
using Brejc.Cartography;
using Brejc.Cartography.Printing;
using Brejc.Common.Tasks;
using Brejc.Geometry;
using Brejc.MapProjections;
using Brejc.SpatialReferencing;

namespace Karta.MapProjections.WebMercator
{
    // The map area to print or export, kept in Mercator metres: either a fixed area (FixedMap) or
    // a paper at a map scale around a center (FixedPaperSize). Scales are turned into zooms at DefaultPpi.
    public class WebMercatorPrintingBounds : IPrintingBounds
    {
        public const double DefaultPpi = 100;

        private readonly WebMercatorProjection projection;
        private Paper paper;
        private PrintingBoundsDefinitionMode definitionMode;
        private Bounds2 area;
        private double mapScale;

        public WebMercatorPrintingBounds(WebMercatorProjection projection)
        {
            this.projection = projection;
            this.paper = new Paper();
            this.definitionMode = PrintingBoundsDefinitionMode.FixedMap;
            this.area = projection.ViewMercatorBounds;
        }

        public PrintingBoundsDefinitionMode DefinitionMode
        {
            get { return this.definitionMode; }
        }

        public Paper Paper
        {
            get { return this.paper; }
        }

        // The area in Mercator metres.
        public Bounds2 Area
        {
            get { return this.area; }
        }

        public void SetPrintingBoundsUsingViewBounds(float minX, float minY, float maxX, float maxY)
        {
            this.area = new Bounds2(this.projection.UnprojectToMercator(minX, minY), this.projection.UnprojectToMercator(maxX, maxY));
            this.definitionMode = PrintingBoundsDefinitionMode.FixedMap;
        }

        public void SetBoundsUsingRectangularGeometryBounds(RectangularGeometryBounds bounds)
        {
            Bounds2 b = bounds.Bounds;
            if (Srids.IsWebMercator(bounds.Srid))
                this.area = new Bounds2(b.MinX, b.MinY, b.MaxX, b.MaxY);
            else
                this.area = new Bounds2(SphericalMercator.FromLonLat(b.MinX, b.MinY), SphericalMercator.FromLonLat(b.MaxX, b.MaxY));
            this.area.Normalize();
            this.definitionMode = PrintingBoundsDefinitionMode.FixedMap;
        }

        public void SetPaperAndMapScale(Paper paper, double mapScale, PointD2 mapCenter)
        {
            this.paper = paper;
            this.mapScale = mapScale;
            this.definitionMode = PrintingBoundsDefinitionMode.FixedPaperSize;
            PointD2 center = SphericalMercator.FromLonLat(mapCenter.X, mapCenter.Y);
            this.area = PaperArea(paper, mapScale, center);
        }

        public void ChangePaper(Paper paper)
        {
            this.paper = paper;
            if (this.definitionMode == PrintingBoundsDefinitionMode.FixedPaperSize)
                this.area = PaperArea(paper, this.mapScale, this.area.Center);
        }

        public string ToBoundsDefinition()
        {
            Bounds2 lonLat = this.LonLatArea;
            string bounds = string.Format(
                CultureInfo.InvariantCulture, "{0:0.######},{1:0.######},{2:0.######},{3:0.######}", lonLat.MinX, lonLat.MinY, lonLat.MaxX, lonLat.MaxY);
            if (this.definitionMode == PrintingBoundsDefinitionMode.FixedMap)
                return bounds;
            return string.Format(CultureInfo.InvariantCulture, "{0} (paper {1}, map scale 1:{2:0})", bounds, this.paper, this.mapScale);
        }

        public PrintingProjectionData ConstructPrintingProjection(int? bitmapWidth, int? bitmapHeight, double? zoomFactor, double? mapScale, float renderingScale)
        {
            double metersPerPixel;
            if (bitmapWidth.HasValue)
                metersPerPixel = this.area.DeltaX / (bitmapWidth.Value / renderingScale);
            else if (bitmapHeight.HasValue)
                metersPerPixel = this.area.DeltaY / (bitmapHeight.Value / renderingScale);
            else if (zoomFactor.HasValue)
                metersPerPixel = MetersPerPixelAtZoom(zoomFactor.Value);
            else if (mapScale.HasValue)
                metersPerPixel = this.MetersPerPixelAtScale(mapScale.Value);
            else if (this.definitionMode == PrintingBoundsDefinitionMode.FixedPaperSize)
                metersPerPixel = this.MetersPerPixelAtScale(this.mapScale);
            else
                metersPerPixel = this.projection.MetersPerPixel;
            if (!(metersPerPixel > 0) || double.IsInfinity(metersPerPixel))
                metersPerPixel = this.projection.MetersPerPixel;

            float width = (float)Math.Max(1, Math.Round(this.area.DeltaX / metersPerPixel));
            float height = (float)Math.Max(1, Math.Round(this.area.DeltaY / metersPerPixel));
            VirtualMapViewport viewport = new VirtualMapViewport(width, height, renderingScale);
            WebMercatorProjection printingProjection = new WebMercatorProjection(viewport);
            PointD2 center = this.area.Center;
            printingProjection.SetView(center.X, center.Y, WebMercatorProjection.ZoomForMetersPerPixel(metersPerPixel));
            return new PrintingProjectionData(printingProjection);
        }

        // Covers the area with pages of the paper at the map scale, the pages overlapping by the factor, row by row from the top left.
        public bool BreakIntoPages(
            ITaskExecutionContext context,
            Paper pagePaper,
            double mapScale,
            double overlapFactor,
            Func<int, int, bool> pageBreaksFilter,
            Action<int, int, IPrintingBounds> pageAction)
        {
            Bounds2 page = PaperArea(pagePaper, mapScale, this.area.Center);
            double stepX = page.DeltaX * Math.Max(1 - overlapFactor, 0.01);
            double stepY = page.DeltaY * Math.Max(1 - overlapFactor, 0.01);
            int columns = Math.Max(1, (int)Math.Ceiling((this.area.DeltaX - page.DeltaX) / stepX - 1e-9) + 1);
            int rows = Math.Max(1, (int)Math.Ceiling((this.area.DeltaY - page.DeltaY) / stepY - 1e-9) + 1);

            for (int row = 0; row < rows; row++)
            {
                for (int column = 0; column < columns; column++)
                {
                    if (context != null && context.ShouldAbort)
                        return false;
                    if (pageBreaksFilter != null && !pageBreaksFilter(column, row))
                        continue;

                    double centerX = this.area.MinX + page.DeltaX / 2 + column * stepX;
                    double centerY = this.area.MaxY - page.DeltaY / 2 - row * stepY;
                    WebMercatorPrintingBounds pageBounds = new WebMercatorPrintingBounds(this.projection);
                    pageBounds.SetPaperAndMapScale(pagePaper, mapScale, SphericalMercator.ToLonLat(centerX, centerY));
                    pageAction(column, row, pageBounds);
                }
            }

            return true;
        }

        // The area in WGS84 lon/lat.
        public Bounds2 LonLatArea
        {
            get { return new Bounds2(SphericalMercator.ToLonLat(this.area.MinX, this.area.MinY), SphericalMercator.ToLonLat(this.area.MaxX, this.area.MaxY)); }
        }

        private static double MetersPerPixelAtZoom(double zoom)
        {
            return 2 * SphericalMercator.HalfCircumference / (WebMercatorProjection.TileSize * Math.Pow(2, zoom));
        }

        // Mercator metres per pixel that show the map at the scale (at DefaultPpi) at the area's latitude.
        private double MetersPerPixelAtScale(double scale)
        {
            double latitude = SphericalMercator.ToLonLat(0, this.area.Center.Y).Y * Math.PI / 180;
            return scale * MapNavigator.MetersPerInch / DefaultPpi / Math.Cos(latitude);
        }

        // The Mercator area the paper's printing area covers at the map scale around the center (in Mercator metres).
        private static Bounds2 PaperArea(Paper paper, double mapScale, PointD2 center)
        {
            double latitude = SphericalMercator.ToLonLat(center.X, center.Y).Y * Math.PI / 180;
            double halfWidth = paper.PaperPrintingWidth / 1000.0 * mapScale / Math.Cos(latitude) / 2;
            double halfHeight = paper.PaperPrintingHeight / 1000.0 * mapScale / Math.Cos(latitude) / 2;
            return new Bounds2(center.X - halfWidth, center.Y - halfHeight, center.X + halfWidth, center.Y + halfHeight);
        }
    }
}
