// Stand-in for the missing Brejc.DemLibrary library: contour lines from a DEM (marching squares, segments joined into lines).
using System;
using System.Collections.Generic;
using Brejc.Common.Tasks;
using Brejc.DemLibrary.Isohypses;
using Brejc.Geometry;
using Brejc.Geometry.Contours;
using Brejc.Rasters;

namespace Brejc.DemLibrary.Isopleting
{
    public class IsopleteSettings
    {
        public IsopleteSettings()
        {
            this.ElevationInterval = 20;
        }

        public double ElevationInterval { get; set; }

        public double? MinElevation { get; set; }

        public double? MaxElevation { get; set; }
    }

    public class Brirera5IsopletingAlgorithm
    {
        private readonly ITaskExecutionContext taskExecutionContext;

        public Brirera5IsopletingAlgorithm(ITaskExecutionContext taskExecutionContext)
        {
            this.taskExecutionContext = taskExecutionContext;
        }

        public IContoursSet Isoplete(IRaster dem, IsopleteSettings settings)
        {
            ContoursSet contours = new ContoursSet(dem.Srid);
            double min = double.MaxValue;
            double max = double.MinValue;
            for (int y = 0; y < dem.RasterHeight; y++)
            {
                for (int x = 0; x < dem.RasterWidth; x++)
                {
                    double v = dem.GetCellValueDouble(x, y);
                    if (!IsVoid(v))
                    {
                        min = Math.Min(min, v);
                        max = Math.Max(max, v);
                    }
                }
            }

            if (min > max)
            {
                return contours;
            }

            double interval = settings.ElevationInterval;
            min = Math.Max(min, settings.MinElevation ?? double.MinValue);
            max = Math.Min(max, settings.MaxElevation ?? double.MaxValue);
            for (double level = Math.Ceiling(min / interval) * interval; level <= max; level += interval)
            {
                if (this.taskExecutionContext != null && this.taskExecutionContext.ShouldAbort)
                {
                    break;
                }

                foreach (IPointD2List line in Trace(dem, level))
                {
                    contours.AddContour(new ContourLineAsPolyline(level, line));
                }
            }

            return contours;
        }

        private static bool IsVoid(double v)
        {
            return double.IsNaN(v) || v <= -32767;
        }

        private static IEnumerable<IPointD2List> Trace(IRaster dem, double level)
        {
            int w = dem.RasterWidth;
            List<long[]> segments = new List<long[]>();
            Func<int, int, bool, long> edge = (x, y, horizontal) => ((((long)y * (w + 1)) + x) * 2) + (horizontal ? 0 : 1);
            for (int y = 0; y < dem.RasterHeight - 1; y++)
            {
                for (int x = 0; x < w - 1; x++)
                {
                    double a = dem.GetCellValueDouble(x, y);
                    double b = dem.GetCellValueDouble(x + 1, y);
                    double c = dem.GetCellValueDouble(x + 1, y + 1);
                    double d = dem.GetCellValueDouble(x, y + 1);
                    if (IsVoid(a) || IsVoid(b) || IsVoid(c) || IsVoid(d))
                    {
                        continue;
                    }

                    int index = (a >= level ? 1 : 0) | (b >= level ? 2 : 0) | (c >= level ? 4 : 0) | (d >= level ? 8 : 0);
                    long top = edge(x, y, true), right = edge(x + 1, y, false), bottom = edge(x, y + 1, true), left = edge(x, y, false);
                    bool centerAbove = (a + b + c + d) / 4 >= level;
                    switch (index)
                    {
                        case 0:
                        case 15:
                            break;
                        case 5:
                            segments.Add(centerAbove ? new[] { top, right } : new[] { top, left });
                            segments.Add(centerAbove ? new[] { bottom, left } : new[] { right, bottom });
                            break;
                        case 10:
                            segments.Add(centerAbove ? new[] { top, left } : new[] { top, right });
                            segments.Add(centerAbove ? new[] { right, bottom } : new[] { bottom, left });
                            break;
                        default:
                            List<long> crossed = new List<long>(2);
                            if (((index & 1) != 0) != ((index & 2) != 0))
                            {
                                crossed.Add(top);
                            }

                            if (((index & 2) != 0) != ((index & 4) != 0))
                            {
                                crossed.Add(right);
                            }

                            if (((index & 8) != 0) != ((index & 4) != 0))
                            {
                                crossed.Add(bottom);
                            }

                            if (((index & 1) != 0) != ((index & 8) != 0))
                            {
                                crossed.Add(left);
                            }

                            segments.Add(crossed.ToArray());
                            break;
                    }
                }
            }

            Dictionary<long, List<int>> byEdge = new Dictionary<long, List<int>>();
            for (int i = 0; i < segments.Count; i++)
            {
                foreach (long e in segments[i])
                {
                    List<int> list;
                    if (!byEdge.TryGetValue(e, out list))
                    {
                        byEdge[e] = list = new List<int>(2);
                    }

                    list.Add(i);
                }
            }

            bool[] used = new bool[segments.Count];

            // Open lines start at an edge used by one segment only; closed lines anywhere.
            for (int pass = 0; pass < 2; pass++)
            {
                for (int i = 0; i < segments.Count; i++)
                {
                    if (used[i])
                    {
                        continue;
                    }

                    long start = byEdge[segments[i][0]].Count == 1 ? segments[i][0] : segments[i][1];
                    if (pass == 0 && byEdge[start].Count != 1)
                    {
                        continue;
                    }

                    List<long> edges = new List<long> { start };
                    long current = start;
                    int segment = i;
                    while (segment >= 0)
                    {
                        used[segment] = true;
                        current = segments[segment][0] == current ? segments[segment][1] : segments[segment][0];
                        edges.Add(current);
                        List<int> candidates = byEdge[current];
                        int k = candidates.FindIndex(s => !used[s]);
                        segment = k >= 0 ? candidates[k] : -1;
                    }

                    PointD2List points = new PointD2List(edges.Count);
                    foreach (long e in edges)
                    {
                        PointD2 p = EdgePoint(dem, e, w, level);
                        points.AddPoint(p.X, p.Y);
                    }

                    yield return points;
                }
            }
        }

        private static PointD2 EdgePoint(IRaster dem, long edgeKey, int w, double level)
        {
            bool horizontal = edgeKey % 2 == 0;
            long cell = edgeKey / 2;
            int x = (int)(cell % (w + 1));
            int y = (int)(cell / (w + 1));
            int x2 = horizontal ? x + 1 : x;
            int y2 = horizontal ? y : y + 1;
            double v1 = dem.GetCellValueDouble(x, y);
            double v2 = dem.GetCellValueDouble(x2, y2);
            double t = (level - v1) / (v2 - v1);
            PointD2 p1 = dem.GetCellCoordinates(x, y);
            PointD2 p2 = dem.GetCellCoordinates(x2, y2);
            return new PointD2(p1.X + ((p2.X - p1.X) * t), p1.Y + ((p2.Y - p1.Y) * t));
        }
    }
}
