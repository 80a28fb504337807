// Stand-in for the missing Brejc.GpsLibrary library: GPX files (GPX 1.0 and 1.1) with waypoints, routes and tracks.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace Brejc.GpsLibrary.Gpx
{
    public class GpxPoint
    {
        public double Longitude { get; set; }

        public double Latitude { get; set; }

        public double? Elevation { get; set; }

        public DateTime? Time { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }
    }

    public class GpxRoute
    {
        private readonly List<GpxPoint> points = new List<GpxPoint>();

        public string Name { get; set; }

        public IList<GpxPoint> Points
        {
            get { return this.points; }
        }
    }

    public class GpxTrackSegment
    {
        private readonly List<GpxPoint> points = new List<GpxPoint>();

        public IList<GpxPoint> Points
        {
            get { return this.points; }
        }
    }

    public class GpxTrack
    {
        private readonly List<GpxTrackSegment> segments = new List<GpxTrackSegment>();

        public string Name { get; set; }

        public IList<GpxTrackSegment> Segments
        {
            get { return this.segments; }
        }
    }

    public class GpxFile
    {
        private readonly List<GpxPoint> waypoints = new List<GpxPoint>();
        private readonly List<GpxRoute> routes = new List<GpxRoute>();
        private readonly List<GpxTrack> tracks = new List<GpxTrack>();

        public string FileName { get; private set; }

        public IList<GpxPoint> Waypoints
        {
            get { return this.waypoints; }
        }

        public IList<GpxRoute> Routes
        {
            get { return this.routes; }
        }

        public IList<GpxTrack> Tracks
        {
            get { return this.tracks; }
        }

        public static GpxFile Load(string fileName)
        {
            XElement root = XDocument.Load(fileName).Root;
            XNamespace ns = root.Name.Namespace;
            GpxFile file = new GpxFile { FileName = fileName };
            file.waypoints.AddRange(root.Elements(ns + "wpt").Select(e => ReadPoint(e, ns)));
            foreach (XElement rte in root.Elements(ns + "rte"))
            {
                GpxRoute route = new GpxRoute { Name = (string)rte.Element(ns + "name") };
                foreach (XElement e in rte.Elements(ns + "rtept"))
                {
                    route.Points.Add(ReadPoint(e, ns));
                }

                file.routes.Add(route);
            }

            foreach (XElement trk in root.Elements(ns + "trk"))
            {
                GpxTrack track = new GpxTrack { Name = (string)trk.Element(ns + "name") };
                foreach (XElement trkseg in trk.Elements(ns + "trkseg"))
                {
                    GpxTrackSegment segment = new GpxTrackSegment();
                    foreach (XElement e in trkseg.Elements(ns + "trkpt"))
                    {
                        segment.Points.Add(ReadPoint(e, ns));
                    }

                    track.Segments.Add(segment);
                }

                file.tracks.Add(track);
            }

            return file;
        }

        private static GpxPoint ReadPoint(XElement element, XNamespace ns)
        {
            GpxPoint point = new GpxPoint
            {
                Latitude = double.Parse((string)element.Attribute("lat"), NumberStyles.Float, CultureInfo.InvariantCulture),
                Longitude = double.Parse((string)element.Attribute("lon"), NumberStyles.Float, CultureInfo.InvariantCulture),
                Name = (string)element.Element(ns + "name"),
                Description = (string)element.Element(ns + "desc"),
            };
            XElement ele = element.Element(ns + "ele");
            if (ele != null)
            {
                point.Elevation = double.Parse(ele.Value, NumberStyles.Float, CultureInfo.InvariantCulture);
            }

            XElement time = element.Element(ns + "time");
            if (time != null)
            {
                point.Time = DateTime.Parse(time.Value, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal);
            }

            return point;
        }
    }
}
