// Stand-in for the missing Brejc.DemLibrary library: the viewfinderpanoramas.org Alps DEM source (1 arc-second).
using Brejc.DemLibrary.Srtm;
using Brejc.SpatialReferencing;

namespace Brejc.DemLibrary.ViewfinderPanoramas
{
    public class AlpsDem1Source : DemRasterSourceBase
    {
        public AlpsDem1Source(ISrsTransformationService srsTransformationService)
            : base(srsTransformationService, "ALPS1", 1, null)
        {
        }
    }
}
