// Stand-in for the missing Brejc.Geometry library: contour lines grouped by elevation (contour sets).
using System.Collections.Generic;

namespace Brejc.Geometry.Contours
{
    public interface IContourLine
    {
        double Elevation { get; }

        IPointD2List Points { get; }

        Bounds2 Bounds { get; }
    }

    public interface IContoursForElevation
    {
        double Elevation { get; }

        IEnumerable<IContourLine> EnumerateLines();
    }

    public interface IContoursSet
    {
        int Srid { get; }

        BoundingBox BoundingBox { get; }

        void AddContour(IContourLine contourLine);

        IEnumerable<IContoursForElevation> EnumerateElevations();
    }

    public class ContoursForElevation : IContoursForElevation
    {
        private readonly double elevation;
        private readonly List<IContourLine> lines = new List<IContourLine>();

        public ContoursForElevation(double elevation)
        {
            this.elevation = elevation;
        }

        public double Elevation
        {
            get { return this.elevation; }
        }

        public void AddLine(IContourLine line)
        {
            this.lines.Add(line);
        }

        public IEnumerable<IContourLine> EnumerateLines()
        {
            return this.lines;
        }
    }

    public class ContoursSet : IContoursSet
    {
        private readonly int srid;
        private readonly BoundingBox boundingBox;
        private readonly SortedDictionary<double, ContoursForElevation> layers = new SortedDictionary<double, ContoursForElevation>();

        public ContoursSet(int srid)
        {
            this.srid = srid;
            this.boundingBox = new BoundingBox(srid);
        }

        public int Srid
        {
            get { return this.srid; }
        }

        public BoundingBox BoundingBox
        {
            get { return this.boundingBox; }
        }

        public void AddContour(IContourLine contourLine)
        {
            ContoursForElevation layer;
            if (!this.layers.TryGetValue(contourLine.Elevation, out layer))
            {
                layer = new ContoursForElevation(contourLine.Elevation);
                this.layers.Add(contourLine.Elevation, layer);
            }

            layer.AddLine(contourLine);
            this.boundingBox.Bounds.ExtendWith(contourLine.Bounds);
        }

        public IEnumerable<IContoursForElevation> EnumerateElevations()
        {
            foreach (ContoursForElevation layer in this.layers.Values)
                yield return layer;
        }
    }

    // A contour line already projected onto the view (float view coordinates), as the contour labeling works on it.
    public class ContourLineProjected : IContourLine
    {
        private double pointResolution = 1;
        private double[] distances;
        private readonly double elevation;
        private readonly IPointF2List pointsF;
        private readonly IPointD2List points;
        private readonly Bounds2 bounds;

        public ContourLineProjected(double elevation, IPointF2List pointsF)
        {
            this.elevation = elevation;
            this.pointsF = pointsF;
            this.bounds = new Bounds2();
            PointD2Array points = new PointD2Array(pointsF.PointsCount);
            for (int i = 0; i < pointsF.PointsCount; i++)
            {
                points.SetPoint(i, pointsF.GetX(i), pointsF.GetY(i));
                this.bounds.ExtendToCover(pointsF.GetX(i), pointsF.GetY(i));
            }

            this.points = points;
        }

        public double Elevation
        {
            get { return this.elevation; }
        }

        public IPointF2List PointsF
        {
            get { return this.pointsF; }
        }

        public IPointD2List Points
        {
            get { return this.points; }
        }

        public Bounds2 Bounds
        {
            get { return this.bounds; }
        }

        // The spacing (in view units) of the line points GetPointAt counts; the contour labeling sets it.
        public double PointResolution
        {
            get { return this.pointResolution; }
            set { this.pointResolution = value; }
        }

        public double Length
        {
            get { return this.Distances[this.Distances.Length - 1]; }
        }

        // The point at the distance index * PointResolution along the line (clamped to the line's ends).
        public IPointF2 GetPointAt(int index)
        {
            return this.GetPointAtDistance(index * this.pointResolution);
        }

        public PointF2 GetPointAtDistance(double distance)
        {
            double[] distances = this.Distances;
            int count = distances.Length;
            if (distance <= 0 || count < 2)
                return new PointF2(this.pointsF.GetX(0), this.pointsF.GetY(0));
            if (distance >= distances[count - 1])
                return new PointF2(this.pointsF.GetX(count - 1), this.pointsF.GetY(count - 1));

            int i = System.Array.BinarySearch(distances, distance);
            if (i >= 0)
                return new PointF2(this.pointsF.GetX(i), this.pointsF.GetY(i));
            i = ~i;
            double t = (distance - distances[i - 1]) / (distances[i] - distances[i - 1]);
            return new PointF2(
                (float)(this.pointsF.GetX(i - 1) + (this.pointsF.GetX(i) - this.pointsF.GetX(i - 1)) * t),
                (float)(this.pointsF.GetY(i - 1) + (this.pointsF.GetY(i) - this.pointsF.GetY(i - 1)) * t));
        }

        private double[] Distances
        {
            get
            {
                if (this.distances == null)
                {
                    int count = this.pointsF.PointsCount;
                    double[] result = new double[System.Math.Max(count, 1)];
                    for (int i = 1; i < count; i++)
                    {
                        double dx = this.pointsF.GetX(i) - this.pointsF.GetX(i - 1);
                        double dy = this.pointsF.GetY(i) - this.pointsF.GetY(i - 1);
                        result[i] = result[i - 1] + System.Math.Sqrt(dx * dx + dy * dy);
                    }

                    this.distances = result;
                }

                return this.distances;
            }
        }
    }
}
