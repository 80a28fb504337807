// Stand-in for the missing Brejc.DemLibrary library: relief images (hillshading, elevation colouring, custom colouring)
// drawn from a DEM into a georeferenced bitmap in the wanted SRS.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using Brejc.DemLibrary.Shading;
using Brejc.Geometry;
using Brejc.Rasters;
using Brejc.SpatialReferencing;

namespace Brejc.DemLibrary.Algorithms.Hillshading
{
    public class ShadingParameters
    {
        public ShadingParameters()
        {
            this.ShadingColor = 0x000000;
            this.ShadingIntensity = 1;
            this.SunAltitude = 45;
            this.SunAzimuth = 315;
        }

        /// <summary>
        /// Gets or sets the RGB of the shade (alpha is ignored).
        /// </summary>
        public int ShadingColor { get; set; }

        public double ShadingIntensity { get; set; }

        /// <summary>
        /// Gets or sets the sun altitude in degrees above the horizon.
        /// </summary>
        public double SunAltitude { get; set; }

        /// <summary>
        /// Gets or sets the sun azimuth in degrees east of north.
        /// </summary>
        public double SunAzimuth { get; set; }
    }

    public interface IHillshader
    {
        BitmapRaster GenerateShadedReliefImage(IRaster dem, BoundingBox bbox, int bitmapSrid, double sampleRate, IShadingMethod shadingMethod, ShadingParameters parameters);
    }

    public class Hillshader : IHillshader
    {
        private readonly ISrsTransformationService srsTransformationService;

        public Hillshader(ISrsTransformationService srsTransformationService)
        {
            this.srsTransformationService = srsTransformationService;
        }

        public BitmapRaster GenerateShadedReliefImage(IRaster dem, BoundingBox bbox, int bitmapSrid, double sampleRate, IShadingMethod shadingMethod, ShadingParameters parameters)
        {
            int rgb = parameters.ShadingColor & 0xffffff;
            return ReliefImageRenderer.Render(
                dem,
                bbox,
                bitmapSrid,
                sampleRate,
                this.srsTransformationService,
                (elevation, slope, aspect) =>
                {
                    double alpha = shadingMethod.CalculateShade(slope, aspect, parameters) * parameters.ShadingIntensity;
                    return ((int)Math.Round(Math.Max(0, Math.Min(1, alpha)) * 255) << 24) | rgb;
                });
        }
    }

    /// <summary>
    /// Colours a DEM with a function of (elevation in metres, slope in degrees, aspect in degrees clockwise from north)
    /// returning an ARGB value.
    /// </summary>
    public class GenericReliefImageGenerator
    {
        private readonly Func<double, double, double, int> coloringFunc;
        private readonly ISrsTransformationService srsTransformationService;

        public GenericReliefImageGenerator(Func<double, double, double, int> coloringFunc, ISrsRegistry srsRegistry, ISrsTransformationService srsTransformationService)
        {
            this.coloringFunc = coloringFunc;
            this.srsTransformationService = srsTransformationService;
        }

        public BitmapRaster GenerateReliefImage(IRaster dem, BoundingBox bbox, int bitmapSrid, double sampleRate)
        {
            return ReliefImageRenderer.Render(
                dem, bbox, bitmapSrid, sampleRate, this.srsTransformationService, (e, s, a) => this.coloringFunc(e, s * 180 / Math.PI, a * 180 / Math.PI));
        }
    }

    public static class ReliefImageRenderer
    {
        private const int MaxBitmapSize = 8000;

        /// <summary>
        /// Renders the bitmap pixel by pixel; the pixel function gets the elevation, the slope and the aspect (radians)
        /// and returns ARGB. Pixels outside the DEM or on voids stay transparent.
        /// </summary>
        public static BitmapRaster Render(IRaster dem, BoundingBox bbox, int bitmapSrid, double sampleRate, ISrsTransformationService srs, Func<double, double, double, int> pixelFunc)
        {
            Bounds2 target = bbox.Srid == bitmapSrid ? bbox.Bounds : srs.TransformBbox(bbox, bitmapSrid).Bounds;
            Bounds2 demBounds = bbox.Srid == dem.Srid ? bbox.Bounds : srs.TransformBbox(bbox, dem.Srid).Bounds;
            double cellX = Math.Abs(dem.CellWidth);
            double cellY = Math.Abs(dem.CellHeight);
            int width = (int)Math.Max(1, Math.Min(MaxBitmapSize, Math.Round(demBounds.DeltaX / cellX / Math.Max(1, sampleRate))));
            int height = (int)Math.Max(1, Math.Min(MaxBitmapSize, Math.Round(width * target.DeltaY / target.DeltaX)));
            double pixelWidth = target.DeltaX / width;
            double pixelHeight = target.DeltaY / height;
            bool geographic = dem.Srid == 4326;
            int[] pixels = new int[width * height];
            for (int py = 0; py < height; py++)
            {
                for (int px = 0; px < width; px++)
                {
                    double x = target.MinX + ((px + 0.5) * pixelWidth);
                    double y = target.MaxY - ((py + 0.5) * pixelHeight);
                    PointD2 p = bitmapSrid == dem.Srid ? new PointD2(x, y) : srs.Transform(x, y, bitmapSrid, dem.Srid);
                    double e = Elevation(dem, p.X, p.Y);
                    if (double.IsNaN(e))
                    {
                        continue;
                    }

                    double metersX = geographic ? cellX * 111320 * Math.Cos(p.Y * Math.PI / 180) : cellX;
                    double metersY = geographic ? cellY * 110540 : cellY;
                    double dzdx = (Elevation(dem, p.X + cellX, p.Y, e) - Elevation(dem, p.X - cellX, p.Y, e)) / (2 * metersX);
                    double dzdy = (Elevation(dem, p.X, p.Y + cellY, e) - Elevation(dem, p.X, p.Y - cellY, e)) / (2 * metersY);
                    double slope = Math.Atan(Math.Sqrt((dzdx * dzdx) + (dzdy * dzdy)));
                    double aspect = Math.Atan2(-dzdx, -dzdy);
                    pixels[(py * width) + px] = pixelFunc(e, slope, aspect);
                }
            }

            Bitmap bitmap = new Bitmap(width, height, PixelFormat.Format32bppArgb);
            BitmapData data = bitmap.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.WriteOnly, PixelFormat.Format32bppArgb);
            for (int row = 0; row < height; row++)
            {
                Marshal.Copy(pixels, row * width, data.Scan0 + (row * data.Stride), width);
            }

            bitmap.UnlockBits(data);
            BitmapGeorefData georef = new BitmapGeorefData
            {
                Srid = bitmapSrid,
                Origin = new PointD2(target.MinX + (pixelWidth / 2), target.MaxY - (pixelHeight / 2)),
                CellWidth = pixelWidth,
                CellHeight = -pixelHeight,
            };
            return new BitmapRaster(bitmap, georef, null);
        }

        private static double Elevation(IRaster dem, double x, double y, double fallback = double.NaN)
        {
            double e = RasterUtils.Interpolate(dem, x, y);
            return double.IsNaN(e) || e <= -32767 ? fallback : e;
        }
    }
}
