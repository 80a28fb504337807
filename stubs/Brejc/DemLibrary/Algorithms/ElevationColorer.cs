// Stand-in for the missing Brejc.DemLibrary library: elevation colouring (hypsometric tints) of a DEM into a bitmap.
using Brejc.DemLibrary.Algorithms.Hillshading;
using Brejc.DemLibrary.Shading;
using Brejc.Geometry;
using Brejc.Rasters;
using Brejc.SpatialReferencing;

namespace Brejc.DemLibrary.Algorithms
{
    public interface IElevationColorer
    {
        IBitmapRaster GenerateElevationColoringImage(IRaster dem, BoundingBox bbox, int bitmapSrid, double sampleRate, IElevationColoringMethod coloringMethod);
    }

    public class ElevationColorer : IElevationColorer
    {
        private readonly ISrsTransformationService srsTransformationService;

        public ElevationColorer(ISrsTransformationService srsTransformationService)
        {
            this.srsTransformationService = srsTransformationService;
        }

        public IBitmapRaster GenerateElevationColoringImage(IRaster dem, BoundingBox bbox, int bitmapSrid, double sampleRate, IElevationColoringMethod coloringMethod)
        {
            return ReliefImageRenderer.Render(dem, bbox, bitmapSrid, sampleRate, this.srsTransformationService, (e, s, a) => coloringMethod.GetColorArgb(e));
        }
    }
}
