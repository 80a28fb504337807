// Stand-in for the missing Brejc.OsmLibrary library: joins natural=coastline ways into chains and closes the open
// ones along the data bounds (land on the left of a coastline), giving land polygons.
using System;
using System.Collections.Generic;
using System.Linq;
using Brejc.Geometry;

namespace Brejc.OsmLibrary.CoastlinesProcessing
{
    public enum CoastlineProcessingErrorCode
    {
        NoCoastlines,
        NoBounds,
    }

    [Serializable]
    public class CoastlineProcessingException : Exception
    {
        public CoastlineProcessingException(CoastlineProcessingErrorCode errorCode, string message)
            : base(message)
        {
            this.ErrorCode = errorCode;
        }

        public CoastlineProcessingErrorCode ErrorCode { get; private set; }
    }

    public class CoastlineAsPoints
    {
        public CoastlineAsPoints(IPointD2List points, bool isClosed, bool isLand, bool wasExtended)
        {
            this.Points = points;
            this.IsClosed = isClosed;
            this.IsLand = isLand;
            this.WasExtended = wasExtended;
        }

        public IPointD2List Points { get; private set; }

        public bool IsClosed { get; private set; }

        public bool IsLand { get; private set; }

        public bool WasExtended { get; private set; }
    }

    public class ProcessedCoastlines
    {
        private readonly List<Bounds2> boundsToUse = new List<Bounds2>();
        private readonly List<CoastlineAsPoints> coastlinesToRender = new List<CoastlineAsPoints>();

        public IList<Bounds2> BoundsToUse
        {
            get { return this.boundsToUse; }
        }

        public IList<CoastlineAsPoints> CoastlinesToRender
        {
            get { return this.coastlinesToRender; }
        }
    }

    public class CoastlineProcessor
    {
        private readonly IInMemoryOsmDataSource osmData;
        private readonly ProcessedCoastlines coastlinesProcessed = new ProcessedCoastlines();
        private readonly List<CoastlineAsPoints> unprocessedCoastlines = new List<CoastlineAsPoints>();

        public CoastlineProcessor(IInMemoryOsmDataSource osmData)
        {
            this.osmData = osmData;
        }

        public ProcessedCoastlines CoastlinesProcessed
        {
            get { return this.coastlinesProcessed; }
        }

        public IList<CoastlineAsPoints> UnprocessedCoastlines
        {
            get { return this.unprocessedCoastlines; }
        }

        public bool AllClosed { get; private set; }

        /// <summary>
        /// Gets whether all coastlines were closed (islands), so the sea covers everything else.
        /// </summary>
        public bool IslandMode { get; private set; }

        public void Process()
        {
            List<List<long>> chains = this.BuildChains();
            if (chains.Count == 0)
            {
                throw new CoastlineProcessingException(CoastlineProcessingErrorCode.NoCoastlines, "There are no coastlines in the OSM data.");
            }

            List<List<PointD2>> open = new List<List<PointD2>>();
            foreach (List<long> chain in chains)
            {
                List<PointD2> points = chain.Where(this.osmData.HasNode).Select(id => this.osmData.GetNode(id)).Select(n => new PointD2(n.X, n.Y)).ToList();
                if (chain.Count > 2 && chain[0] == chain[chain.Count - 1])
                {
                    this.coastlinesProcessed.CoastlinesToRender.Add(new CoastlineAsPoints(ToList(points), true, SignedArea(points) > 0, false));
                }
                else
                {
                    open.Add(points);
                }
            }

            this.AllClosed = open.Count == 0;
            this.IslandMode = this.AllClosed;
            Bounds2 bounds = null;
            foreach (OsmBoundingBox bbox in this.osmData.BoundingBoxes)
            {
                bounds = bounds ?? new Bounds2();
                bounds.ExtendWith(bbox.Bounds);
            }

            bounds = bounds ?? (this.osmData.NodesCount > 0 ? this.osmData.CalculateBounds() : null);
            if (bounds != null)
            {
                this.coastlinesProcessed.BoundsToUse.Add(bounds);
            }

            if (open.Count == 0)
            {
                return;
            }

            if (bounds == null)
            {
                this.unprocessedCoastlines.AddRange(open.Select(p => new CoastlineAsPoints(ToList(p), false, false, false)));
                throw new CoastlineProcessingException(CoastlineProcessingErrorCode.NoBounds, "The OSM data has no bounds to close the coastlines with.");
            }

            this.CloseAlongBounds(open, bounds);
        }

        private static double SignedArea(List<PointD2> points)
        {
            double area = 0;
            for (int i = 0; i < points.Count - 1; i++)
            {
                area += (points[i].X * points[i + 1].Y) - (points[i + 1].X * points[i].Y);
            }

            return area / 2;
        }

        private static IPointD2List ToList(IEnumerable<PointD2> points)
        {
            PointD2List list = new PointD2List(16);
            foreach (PointD2 p in points)
            {
                list.AddPoint(p.X, p.Y);
            }

            return list;
        }

        /// <summary>
        /// Position along the bounds perimeter, counter-clockwise from the bottom-left corner (0..4).
        /// </summary>
        private static double PerimeterPosition(PointD2 p, Bounds2 b)
        {
            double[] distances = { Math.Abs(p.Y - b.MinY), Math.Abs(p.X - b.MaxX), Math.Abs(p.Y - b.MaxY), Math.Abs(p.X - b.MinX) };
            int edge = Array.IndexOf(distances, distances.Min());
            switch (edge)
            {
                case 0:
                    return (p.X - b.MinX) / b.DeltaX;
                case 1:
                    return 1 + ((p.Y - b.MinY) / b.DeltaY);
                case 2:
                    return 2 + ((b.MaxX - p.X) / b.DeltaX);
                default:
                    return 3 + ((b.MaxY - p.Y) / b.DeltaY);
            }
        }

        private static PointD2 PerimeterPoint(double t, Bounds2 b)
        {
            t = ((t % 4) + 4) % 4;
            if (t < 1)
            {
                return new PointD2(b.MinX + (t * b.DeltaX), b.MinY);
            }

            if (t < 2)
            {
                return new PointD2(b.MaxX, b.MinY + ((t - 1) * b.DeltaY));
            }

            if (t < 3)
            {
                return new PointD2(b.MaxX - ((t - 2) * b.DeltaX), b.MaxY);
            }

            return new PointD2(b.MinX, b.MaxY - ((t - 3) * b.DeltaY));
        }

        private List<List<long>> BuildChains()
        {
            List<List<long>> chains = this.osmData.Ways.Where(w => w.HasTag("natural", "coastline") && w.NodesCount > 1).Select(w => w.Nodes.ToList()).ToList();
            bool joined = true;
            while (joined)
            {
                joined = false;
                for (int i = 0; i < chains.Count && !joined; i++)
                {
                    for (int j = 0; j < chains.Count && !joined; j++)
                    {
                        if (i != j && chains[i][0] != chains[i][chains[i].Count - 1] && chains[i][chains[i].Count - 1] == chains[j][0])
                        {
                            chains[i].AddRange(chains[j].Skip(1));
                            chains.RemoveAt(j);
                            joined = true;
                        }
                    }
                }
            }

            return chains;
        }

        private void CloseAlongBounds(List<List<PointD2>> open, Bounds2 bounds)
        {
            List<double> starts = open.Select(c => PerimeterPosition(c[0], bounds)).ToList();
            List<double> ends = open.Select(c => PerimeterPosition(c[c.Count - 1], bounds)).ToList();
            bool[] used = new bool[open.Count];
            for (int first = 0; first < open.Count; first++)
            {
                if (used[first])
                {
                    continue;
                }

                List<PointD2> ring = new List<PointD2>(open[first]);
                used[first] = true;
                int current = first;
                while (true)
                {
                    double end = ends[current];
                    int next = -1;
                    double best = double.MaxValue;
                    for (int k = 0; k < open.Count; k++)
                    {
                        if (k != first && used[k])
                        {
                            continue;
                        }

                        double distance = (((starts[k] - end) % 4) + 4) % 4;
                        if (distance < best)
                        {
                            best = distance;
                            next = k;
                        }
                    }

                    ring.Add(PerimeterPoint(end, bounds));
                    for (double corner = Math.Floor(end) + 1; corner < end + best; corner++)
                    {
                        ring.Add(PerimeterPoint(corner, bounds));
                    }

                    ring.Add(PerimeterPoint(starts[next], bounds));
                    if (next == first)
                    {
                        ring.Add(ring[0]);
                        break;
                    }

                    used[next] = true;
                    ring.AddRange(open[next]);
                    current = next;
                }

                this.coastlinesProcessed.CoastlinesToRender.Add(new CoastlineAsPoints(ToList(ring), true, true, true));
            }
        }
    }
}
