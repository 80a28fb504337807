// Stand-in for the missing Karta map engine: contour lines as a map data source (ways tagged contour=elevation, ele, contour_ext).
using System;
using System.Globalization;
using System.IO;
using Brejc.Geometry;
using Brejc.Geometry.Contours;
using Brejc.OsmLibrary;

namespace Karta.DataSources.Contours
{
    public class ContoursDataSource : IMapDataSource
    {
        private readonly string fileName;
        private readonly InMemoryOsmDatabase osmData = new InMemoryOsmDatabase();

        public ContoursDataSource(string fileName, IContoursSet contoursSet)
        {
            this.fileName = fileName;
            long id = 1;
            foreach (IContoursForElevation elevation in contoursSet.EnumerateElevations())
            {
                string ele = elevation.Elevation.ToString(CultureInfo.InvariantCulture);
                string ext = elevation.Elevation % 100 == 0 ? "elevation_major" : (elevation.Elevation % 50 == 0 ? "elevation_medium" : "elevation_minor");
                Tag[] tags = { new Tag("contour", "elevation"), new Tag("ele", ele), new Tag("contour_ext", ext) };
                foreach (IContourLine line in elevation.EnumerateLines())
                {
                    id = TaggedFeaturesLayer.AddPointsAsWay(this.osmData, id, line.Points, tags);
                }
            }
        }

        public BoundingBox BoundingBox
        {
            get { return OsmFileMapDataSource.OsmBoundingBoxOf(this.osmData); }
        }

        public IMapDataLayer CreateLayer()
        {
            string description = this.fileName == null
                ? "contours"
                : string.Format(CultureInfo.InvariantCulture, "contours '{0}'", Path.GetFileName(this.fileName));
            return new TaggedFeaturesLayer(this.osmData, description, 50);
        }
    }
}
