// Stand-in for the missing Brejc.Geometry library: placing elevation labels along projected contour lines.
using System;
using System.Collections.Generic;
using System.Drawing;
using Brejc.Cartography;
using Brejc.Geometry.Contours;
using Brejc.Rasters;

namespace Brejc.Geometry.Algorithms.MapLabeling.ContourLabeling
{
    public interface IContoursLabelMeasurer
    {
        // The label's size in view units when drawn with the style.
        SizeF MeasureLabel(string text, PaintStyling style);
    }

    // Measures labels with GDI+ using the style's font-family and font-size.
    public class ContoursLabelMeasurer : IContoursLabelMeasurer
    {
        public SizeF MeasureLabel(string text, PaintStyling style)
        {
            string family = style != null ? style.Get<string>("font-family", "Arial") : "Arial";
            float size = style != null ? style.Get<float>("font-size", 8) : 8;
            using (Bitmap bitmap = new Bitmap(1, 1))
            using (Graphics graphics = Graphics.FromImage(bitmap))
            using (Font font = new Font(family, Math.Max(size, 1), GraphicsUnit.Pixel))
            {
                return graphics.MeasureString(text, font);
            }
        }
    }

    public class ContoursLabelingParameters
    {
        public ContoursLabelingParameters()
        {
            this.ElevationInterval = 100;
            this.LabelCoverageRange = 600;
            this.MinimumSameLabelDistance = 600;
            this.LabelPositionResolution = 2;
            this.MaxDegreeOfParallelism = 1;
        }

        public double ElevationInterval { get; set; }

        public float LabelCoverageRange { get; set; }

        public float MinimumSameLabelDistance { get; set; }

        public float LabelPlacementBuffer { get; set; }

        public int LabelPositionResolution { get; set; }

        public IContoursLabelMeasurer ContoursLabelMeasurer { get; set; }

        public PaintStyling LabelStyle { get; set; }

        public Bounds2 ViewBounds { get; set; }

        public IRasterMask PlacementMask { get; set; }

        public int RandomSeed { get; set; }

        public int MaxDegreeOfParallelism { get; set; }

        // Simulated annealing schedule of the original algorithm; the greedy placement here does not need it.
        public double CoolingFraction { get; set; }

        public int StepsPerTemperature { get; set; }

        public int MaxCoolingSteps { get; set; }

        public int MaxAllowedBestValueRepetitions { get; set; }
    }

    public class ContourLabel
    {
        public ContourLabel(ContourLineProjected contourLine, double linePoint, float labelLength, float angle)
        {
            this.ContourLine = contourLine;
            this.LinePoint = linePoint;
            this.LabelLength = labelLength;
            this.Angle = angle;
        }

        public ContourLineProjected ContourLine { get; private set; }

        // The label's center as a point index on the line (points are ContourLine.PointResolution apart).
        public double LinePoint { get; private set; }

        // The label's length in view units.
        public float LabelLength { get; private set; }

        // The line's direction at the label, in degrees (0..360).
        public float Angle { get; private set; }
    }

    public class ContoursLabels
    {
        private readonly List<ContourLabel> labels = new List<ContourLabel>();

        public IList<ContourLabel> Labels
        {
            get { return this.labels; }
        }
    }

    public interface IContoursLabelingAlgorithm
    {
        void LabelContours(IContoursSet contours, ContoursLabels labels, ContoursLabelingParameters parameters);
    }

    // Walks every labelled contour line in steps of LabelPositionResolution and places a label each coverage range, where the line is straight enough,
    // lies inside the view and the mask, overlaps no other label and keeps its distance from labels of the same elevation.
    public class Brirera1ContoursLabelingAlgorithm : IContoursLabelingAlgorithm
    {
        public void LabelContours(IContoursSet contours, ContoursLabels labels, ContoursLabelingParameters parameters)
        {
            List<Bounds2> occupied = new List<Bounds2>();
            Dictionary<double, List<PointF2>> placedByElevation = new Dictionary<double, List<PointF2>>();

            foreach (IContoursForElevation layer in contours.EnumerateElevations())
            {
                if (parameters.ElevationInterval > 0 && MathExt.IsNotZero(Math.IEEERemainder(layer.Elevation, parameters.ElevationInterval)))
                    continue;

                List<PointF2> placed = new List<PointF2>();
                placedByElevation[layer.Elevation] = placed;
                string text = layer.Elevation.ToString(System.Globalization.CultureInfo.InvariantCulture);
                SizeF size = parameters.ContoursLabelMeasurer != null
                    ? parameters.ContoursLabelMeasurer.MeasureLabel(text, parameters.LabelStyle)
                    : new SizeF(text.Length * 6, 10);

                foreach (IContourLine line in layer.EnumerateLines())
                {
                    ContourLineProjected projected = line as ContourLineProjected;
                    if (projected != null)
                        this.LabelLine(projected, size, parameters, labels, occupied, placed);
                }
            }
        }

        private void LabelLine(
            ContourLineProjected line,
            SizeF size,
            ContoursLabelingParameters parameters,
            ContoursLabels labels,
            List<Bounds2> occupied,
            List<PointF2> placed)
        {
            double resolution = Math.Max(parameters.LabelPositionResolution, 1);
            line.PointResolution = resolution;
            double lineLength = line.Length;
            double labelLength = size.Width;
            if (line.PointsF.PointsCount < 2 || lineLength < labelLength * 1.5)
                return;

            double range = Math.Max(parameters.LabelCoverageRange, labelLength * 2);
            double nextAllowed = labelLength;
            for (double at = labelLength; at <= lineLength - labelLength; at += resolution)
            {
                if (at < nextAllowed)
                    continue;

                PointF2 start = line.GetPointAtDistance(at - labelLength / 2);
                PointF2 end = line.GetPointAtDistance(at + labelLength / 2);
                PointF2 center = line.GetPointAtDistance(at);

                double chord = Math.Sqrt(Sq(end.X - start.X) + Sq(end.Y - start.Y));
                if (chord < labelLength * 0.9)
                    continue;

                float half = Math.Max(size.Width, size.Height) / 2 + parameters.LabelPlacementBuffer;
                Bounds2 mbr = new Bounds2(center.X - half, center.Y - half, center.X + half, center.Y + half);
                if (parameters.ViewBounds != null && !(parameters.ViewBounds.Contains(mbr.MinX, mbr.MinY) && parameters.ViewBounds.Contains(mbr.MaxX, mbr.MaxY)))
                    continue;
                if (parameters.PlacementMask != null && parameters.PlacementMask.IsMasked(center.X, center.Y))
                    continue;
                if (occupied.Exists(b => b.Intersects(mbr)))
                    continue;
                if (placed.Exists(p => Math.Sqrt(Sq(p.X - center.X) + Sq(p.Y - center.Y)) < parameters.MinimumSameLabelDistance))
                    continue;

                double angle = Math.Atan2(end.Y - start.Y, end.X - start.X) * 180 / Math.PI;
                if (angle < 0)
                    angle += 360;

                labels.Labels.Add(new ContourLabel(line, at / resolution, (float)labelLength, (float)angle));
                occupied.Add(mbr);
                placed.Add(center);
                nextAllowed = at + range;
            }
        }

        private static double Sq(double value)
        {
            return value * value;
        }
    }
}
