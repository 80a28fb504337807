// The maperipy relief interfaces: hillshading methods and DEM sources.
using Brejc.DemLibrary.Shading;

namespace maperipy.relief
{
    public interface HillShader
    {
        IShadingMethod ShadingMethod { get; }
    }

    public interface DemSource
    {
        /// <summary>
        /// Returns the elevation raster covering the given bounds.
        /// </summary>
        Raster fetch_dem(BoundingBox bounds);
    }
}
