// Stand-in for the missing Brejc.DemLibrary library: the NASA SRTM version 3 DEM sources (1 and 3 arc-seconds).
using Brejc.DemLibrary.Srtm;
using Brejc.SpatialReferencing;

namespace Brejc.DemLibrary.SrtmV3
{
    public class NasaSrtmV3R1Source : DemRasterSourceBase
    {
        public NasaSrtmV3R1Source(ISrsTransformationService srsTransformationService)
            : base(srsTransformationService, "SRTMV3R1", 1, null)
        {
        }
    }

    public class NasaSrtmV3R3Source : DemRasterSourceBase
    {
        public NasaSrtmV3R3Source(ISrsTransformationService srsTransformationService)
            : base(srsTransformationService, "SRTMV3R3", 3, null)
        {
        }
    }
}
