// Stand-in for the missing Brejc.Geometry library: smoothing a polyline with a cardinal spline.
using System;

namespace Brejc.Geometry.Algorithms.Curves.CurveInterpolation
{
    public class CurveInterpolationParameters
    {
        public CurveInterpolationParameters(float tension, int segmentsPerPixelsLength)
        {
            this.Tension = tension;
            this.PixelsPerSegment = segmentsPerPixelsLength;
        }

        // 0 gives a Catmull-Rom spline, 1 straight lines.
        public float Tension { get; private set; }

        // The approximate length in view units of one interpolated segment.
        public int PixelsPerSegment { get; private set; }

        // Segments outside these view bounds are not interpolated.
        public Bounds2 ViewBounds { get; set; }
    }

    public class InterpolatedCurve
    {
        public InterpolatedCurve(IPointF2List points)
        {
            this.Points = points;
        }

        public IPointF2List Points { get; private set; }
    }

    public class CardinalSplineInterpolator
    {
        public InterpolatedCurve InterpolateCurve(IPointF2List points, CurveInterpolationParameters parameters)
        {
            int count = points.PointsCount;
            if (count < 3)
                return new InterpolatedCurve(points);

            double s = (1 - parameters.Tension) / 2;
            PointF2List result = new PointF2List(count * 4);
            result.AddPoint(points.GetX(0), points.GetY(0));
            for (int i = 0; i < count - 1; i++)
            {
                int i0 = Math.Max(i - 1, 0);
                int i3 = Math.Min(i + 2, count - 1);
                double x1 = points.GetX(i), y1 = points.GetY(i);
                double x2 = points.GetX(i + 1), y2 = points.GetY(i + 1);
                double length = Math.Sqrt((x2 - x1) * (x2 - x1) + (y2 - y1) * (y2 - y1));
                int steps = Math.Max(1, Math.Min(64, (int)(length / Math.Max(parameters.PixelsPerSegment, 1))));
                Bounds2 view = parameters.ViewBounds;
                if (view != null && !view.Contains(x1, y1) && !view.Contains(x2, y2))
                    steps = 1;

                double t1x = s * (x2 - points.GetX(i0)), t1y = s * (y2 - points.GetY(i0));
                double t2x = s * (points.GetX(i3) - x1), t2y = s * (points.GetY(i3) - y1);
                for (int k = 1; k <= steps; k++)
                {
                    double t = (double)k / steps;
                    double t2 = t * t, t3 = t2 * t;
                    double h1 = 2 * t3 - 3 * t2 + 1, h2 = -2 * t3 + 3 * t2, h3 = t3 - 2 * t2 + t, h4 = t3 - t2;
                    result.AddPoint(
                        (float)(h1 * x1 + h2 * x2 + h3 * t1x + h4 * t2x),
                        (float)(h1 * y1 + h2 * y2 + h3 * t1y + h4 * t2y));
                }
            }

            return new InterpolatedCurve(result);
        }
    }
}
