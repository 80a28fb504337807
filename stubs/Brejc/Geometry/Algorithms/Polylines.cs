// Stand-in for the missing Brejc.Geometry library: polyline simplification (Douglas-Peucker) and offsetting.
using System;
using System.Collections.Generic;

namespace Brejc.Geometry.Algorithms.Polylines.Simplification
{
    public class DouglasPeuckerLineSimplifier
    {
        public IPointF2List SimplifyPolyline(IPointF2List points, double distanceTolerance)
        {
            int count = points.PointsCount;
            if (count < 3 || distanceTolerance <= 0)
                return points;

            bool[] keep = new bool[count];
            keep[0] = true;
            keep[count - 1] = true;
            Stack<KeyValuePair<int, int>> ranges = new Stack<KeyValuePair<int, int>>();
            ranges.Push(new KeyValuePair<int, int>(0, count - 1));
            while (ranges.Count > 0)
            {
                KeyValuePair<int, int> range = ranges.Pop();
                int farthest = -1;
                double maxDistance = distanceTolerance;
                for (int i = range.Key + 1; i < range.Value; i++)
                {
                    double distance = SegmentDistance(
                        points.GetX(i), points.GetY(i),
                        points.GetX(range.Key), points.GetY(range.Key),
                        points.GetX(range.Value), points.GetY(range.Value));
                    if (distance > maxDistance)
                    {
                        maxDistance = distance;
                        farthest = i;
                    }
                }

                if (farthest >= 0)
                {
                    keep[farthest] = true;
                    ranges.Push(new KeyValuePair<int, int>(range.Key, farthest));
                    ranges.Push(new KeyValuePair<int, int>(farthest, range.Value));
                }
            }

            PointF2List result = new PointF2List(count);
            for (int i = 0; i < count; i++)
            {
                if (keep[i])
                    result.AddPoint(points.GetX(i), points.GetY(i));
            }

            return result;
        }

        private static double SegmentDistance(double px, double py, double ax, double ay, double bx, double by)
        {
            double dx = bx - ax;
            double dy = by - ay;
            double lengthSquared = dx * dx + dy * dy;
            double t = lengthSquared > 0 ? Math.Max(0, Math.Min(1, ((px - ax) * dx + (py - ay) * dy) / lengthSquared)) : 0;
            double cx = ax + t * dx - px;
            double cy = ay + t * dy - py;
            return Math.Sqrt(cx * cx + cy * cy);
        }
    }
}

namespace Brejc.Geometry.Algorithms.Polylines.Offsetting
{
    using Brejc.Geometry.Algorithms.Polylines.Simplification;

    public class PolylineOffsettingSettings
    {
        public double SimplificationTolerance { get; set; }
    }

    public interface IPolylineOffsettingAlgorithm
    {
        // Positive offsets go to the left of the line's direction (in view coordinates, y down: visually right).
        IPointF2List OffsetPolyline(IPointF2List points, float offset, PolylineOffsettingSettings settings);
    }

    // Moves every segment sideways by the offset and joins neighbouring segments at their (mitre-limited) intersections.
    public class GrassfirePolylineOffsettingAlgorithm : IPolylineOffsettingAlgorithm
    {
        public IPointF2List OffsetPolyline(IPointF2List points, float offset, PolylineOffsettingSettings settings)
        {
            if (settings != null && settings.SimplificationTolerance > 0)
                points = new DouglasPeuckerLineSimplifier().SimplifyPolyline(points, settings.SimplificationTolerance);

            int count = points.PointsCount;
            PointF2List result = new PointF2List(count);
            if (count < 2)
                return points;

            for (int i = 0; i < count; i++)
            {
                double nx;
                double ny;
                if (i == 0)
                {
                    Normal(points, 0, 1, out nx, out ny);
                }
                else if (i == count - 1)
                {
                    Normal(points, count - 2, count - 1, out nx, out ny);
                }
                else
                {
                    double n1x, n1y, n2x, n2y;
                    Normal(points, i - 1, i, out n1x, out n1y);
                    Normal(points, i, i + 1, out n2x, out n2y);
                    double bx = n1x + n2x;
                    double by = n1y + n2y;
                    double length = Math.Sqrt(bx * bx + by * by);
                    if (length < 1e-9)
                    {
                        nx = n1x;
                        ny = n1y;
                    }
                    else
                    {
                        bx /= length;
                        by /= length;
                        double cos = bx * n1x + by * n1y;
                        double scale = 1 / Math.Max(cos, 0.25);
                        nx = bx * scale;
                        ny = by * scale;
                    }
                }

                result.AddPoint((float)(points.GetX(i) + nx * offset), (float)(points.GetY(i) + ny * offset));
            }

            return result;
        }

        private static void Normal(IPointF2List points, int a, int b, out double nx, out double ny)
        {
            double dx = points.GetX(b) - points.GetX(a);
            double dy = points.GetY(b) - points.GetY(a);
            double length = Math.Sqrt(dx * dx + dy * dy);
            if (length < 1e-9)
            {
                nx = 0;
                ny = 0;
                return;
            }

            nx = -dy / length;
            ny = dx / length;
        }
    }
}
