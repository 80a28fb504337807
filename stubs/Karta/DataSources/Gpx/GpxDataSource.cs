// Stand-in for the missing Karta map engine: GPX tracks, routes and waypoints as a map data source (tagged gpx:trk, gpx:rte, gpx:wpt).
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using Brejc.Geometry;
using Brejc.GpsLibrary.Gpx;
using Brejc.OsmLibrary;

namespace Karta.DataSources.Gpx
{
    public class GpxDataSource : IMapDataSource
    {
        private readonly GpxFile gpxFile;
        private readonly InMemoryOsmDatabase osmData = new InMemoryOsmDatabase();

        public GpxDataSource(GpxFile gpxFile)
        {
            this.gpxFile = gpxFile;
            long id = 1;
            foreach (GpxTrack track in gpxFile.Tracks)
            {
                foreach (GpxTrackSegment segment in track.Segments)
                {
                    id = TaggedFeaturesLayer.AddPointsAsWay(this.osmData, id, ToPoints(segment.Points), Tags("gpx:trk", track.Name, null));
                }
            }

            foreach (GpxRoute route in gpxFile.Routes)
            {
                id = TaggedFeaturesLayer.AddPointsAsWay(this.osmData, id, ToPoints(route.Points), Tags("gpx:rte", route.Name, null));
            }

            foreach (GpxPoint waypoint in gpxFile.Waypoints)
            {
                OsmNode node = new OsmNode(id++, waypoint.Longitude, waypoint.Latitude);
                foreach (Tag tag in Tags("gpx:wpt", waypoint.Name, waypoint.Elevation))
                {
                    node.SetTag(tag.Key, tag.Value);
                }

                this.osmData.AddNode(node);
            }
        }

        public BoundingBox BoundingBox
        {
            get { return OsmFileMapDataSource.OsmBoundingBoxOf(this.osmData); }
        }

        public IMapDataLayer CreateLayer()
        {
            string description = string.Format(CultureInfo.InvariantCulture, "GPX file '{0}'", Path.GetFileName(this.gpxFile.FileName));
            return new TaggedFeaturesLayer(this.osmData, description, 100);
        }

        private static IPointD2List ToPoints(System.Collections.Generic.IList<GpxPoint> points)
        {
            PointD2List list = new PointD2List(points.Count);
            foreach (GpxPoint point in points)
            {
                list.AddPoint(point.Longitude, point.Latitude);
            }

            return list;
        }

        private static Tag[] Tags(string kind, string name, double? elevation)
        {
            var tags = new System.Collections.Generic.List<Tag> { new Tag(kind, "yes") };
            if (!string.IsNullOrEmpty(name))
            {
                tags.Add(new Tag("name", name));
            }

            if (elevation.HasValue)
            {
                tags.Add(new Tag("ele", elevation.Value.ToString(CultureInfo.InvariantCulture)));
            }

            return tags.ToArray();
        }
    }
}
