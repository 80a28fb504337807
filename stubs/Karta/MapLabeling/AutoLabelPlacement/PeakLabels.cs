// Stand-in for the missing Karta renderer: labels of peaks (a dot with the name above and the elevation below) and their placements.
using System.Collections.Generic;
using System.Drawing;
using Brejc.Cartography;
using Brejc.Cartography.AutoLabelPlacement;
using Brejc.Geometry;
using Karta.Painting;

namespace Karta.MapLabeling.AutoLabelPlacement
{
    public class PeakLabelPlacementStrategy
    {
        private readonly ITextFormatterFactory textFormatterFactory;

        public PeakLabelPlacementStrategy(ITextFormatterFactory textFormatterFactory)
        {
            this.textFormatterFactory = textFormatterFactory;
        }

        public PaintStyling NameStyle { get; private set; }

        public PaintStyling ElevationStyle { get; private set; }

        public float MaxNameWidth { get; private set; }

        public float NameLabelOffset { get; private set; }

        public float ElevationLabelOffset { get; private set; }

        public float IconWidth { get; private set; }

        public float IconHeight { get; private set; }

        public void SetStyling(PaintStyling nameStyle, PaintStyling elevationStyle, float maxNameWidth, float nameLabelOffset, float elevationLabelOffset, float iconWidth, float iconHeight)
        {
            this.NameStyle = nameStyle;
            this.ElevationStyle = elevationStyle;
            this.MaxNameWidth = maxNameWidth;
            this.NameLabelOffset = nameLabelOffset;
            this.ElevationLabelOffset = elevationLabelOffset;
            this.IconWidth = iconWidth;
            this.IconHeight = iconHeight;
        }

        // The name goes above, right or left of the peak, the elevation below it (above when the name is below).
        public IEnumerable<ILabelPlacement> ListPlacementCandidates(PeakLabel label)
        {
            Bounds2 iconBox = LabelGeometry.IconBox(label.PeakLocation, this.IconWidth, this.IconHeight);
            SizeF nameSize = LabelGeometry.MeasureText(this.textFormatterFactory, label.PeakName, this.NameStyle, this.MaxNameWidth);
            SizeF elevationSize = LabelGeometry.MeasureText(this.textFormatterFactory, label.PeakElevation, this.ElevationStyle, float.MaxValue);
            float nameDistance = this.NameLabelOffset + this.IconHeight / 2;
            float elevationDistance = this.ElevationLabelOffset + this.IconHeight / 2;
            int[][] angles = { new[] { 90, 270 }, new[] { 0, 270 }, new[] { 180, 270 }, new[] { 270, 90 } };
            foreach (int[] pair in angles)
            {
                Bounds2 nameBox = label.HasName ? LabelGeometry.PlaceBox(label.PeakLocation, nameSize, pair[0], nameDistance) : null;
                Bounds2 elevationBox = label.HasElevation ? LabelGeometry.PlaceBox(label.PeakLocation, elevationSize, pair[1], elevationDistance) : null;
                yield return new PeakLabelPlacement(label, iconBox, nameBox, pair[0], elevationBox, pair[1]);
            }
        }
    }

    public class PeakLabel : ILabel
    {
        public PeakLabel(object mapElement, string peakName, string peakElevation, IPointF2 peakLocation, PeakLabelPlacementStrategy strategy)
        {
            this.MapElement = mapElement;
            this.PeakName = peakName;
            this.PeakElevation = peakElevation;
            this.PeakLocation = peakLocation;
            this.Strategy = strategy;
        }

        public object MapElement { get; private set; }

        public string PeakName { get; private set; }

        public string PeakElevation { get; private set; }

        public bool HasName
        {
            get { return !string.IsNullOrEmpty(this.PeakName); }
        }

        public bool HasElevation
        {
            get { return !string.IsNullOrEmpty(this.PeakElevation); }
        }

        public IPointF2 PeakLocation { get; private set; }

        public PeakLabelPlacementStrategy Strategy { get; private set; }

        public IEnumerable<ILabelPlacement> ListPlacementCandidates()
        {
            return this.Strategy.ListPlacementCandidates(this);
        }
    }

    public class PeakLabelPlacement : ILabelPlacement
    {
        private readonly Bounds2 iconMbr;

        public PeakLabelPlacement(PeakLabel label, Bounds2 iconMbr, Bounds2 nameLabelMbr, int namePositionAngle, Bounds2 elevationLabelMbr, int elevationPositionAngle)
        {
            this.Label = label;
            this.iconMbr = iconMbr;
            this.NameLabelMbr = nameLabelMbr;
            this.IsNameHidden = nameLabelMbr == null;
            this.NamePositionAngle = namePositionAngle;
            this.NameHorizontalPosition = 0.5f;
            this.ElevationLabelMbr = elevationLabelMbr;
            this.IsElevationHidden = elevationLabelMbr == null;
            this.ElevationPositionAngle = elevationPositionAngle;
            this.ElevationHorizontalPosition = 0.5f;
        }

        public PeakLabel Label { get; private set; }

        ILabel ILabelPlacement.Label
        {
            get { return this.Label; }
        }

        public int PlacementId { get; set; }

        public bool IsNameHidden { get; private set; }

        public Bounds2 NameLabelMbr { get; private set; }

        public int NamePositionAngle { get; private set; }

        public float NameHorizontalPosition { get; private set; }

        public bool IsElevationHidden { get; private set; }

        public Bounds2 ElevationLabelMbr { get; private set; }

        public int ElevationPositionAngle { get; private set; }

        public float ElevationHorizontalPosition { get; private set; }

        public IEnumerable<Bounds2> Mbrs
        {
            get
            {
                yield return this.iconMbr;
                if (this.NameLabelMbr != null)
                {
                    yield return this.NameLabelMbr;
                }

                if (this.ElevationLabelMbr != null)
                {
                    yield return this.ElevationLabelMbr;
                }
            }
        }
    }
}
