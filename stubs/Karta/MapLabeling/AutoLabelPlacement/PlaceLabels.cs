// Stand-in for the missing Karta renderer: labels of places (a dot with a name beside it) and their candidate placements.
using System.Collections.Generic;
using System.Drawing;
using Brejc.Cartography;
using Brejc.Cartography.AutoLabelPlacement;
using Brejc.Geometry;
using Karta.Painting;

namespace Karta.MapLabeling.AutoLabelPlacement
{
    public class PlaceLabelPlacementStrategy
    {
        private readonly ITextFormatterFactory textFormatterFactory;

        public PlaceLabelPlacementStrategy(ITextFormatterFactory textFormatterFactory)
        {
            this.textFormatterFactory = textFormatterFactory;
        }

        public PaintStyling NameStyle { get; private set; }

        public float MaxLabelWidth { get; private set; }

        public float NameLabelOffset { get; private set; }

        public float IconWidth { get; private set; }

        public float IconHeight { get; private set; }

        public void SetStyling(PaintStyling nameStyle, float maxLabelWidth, float nameLabelOffset, float iconWidth, float iconHeight)
        {
            this.NameStyle = nameStyle;
            this.MaxLabelWidth = maxLabelWidth;
            this.NameLabelOffset = nameLabelOffset;
            this.IconWidth = iconWidth;
            this.IconHeight = iconHeight;
        }

        public IEnumerable<ILabelPlacement> ListPlacementCandidates(PlaceLabel label)
        {
            Bounds2 iconBox = LabelGeometry.IconBox(label.Location, this.IconWidth, this.IconHeight);
            if (!label.HasName)
            {
                yield return new PlaceLabelPlacement(label, iconBox, null, 0, 0.5f);
                yield break;
            }

            SizeF size = LabelGeometry.MeasureText(this.textFormatterFactory, label.Name, this.NameStyle, this.MaxLabelWidth);
            float distance = this.NameLabelOffset + this.IconWidth / 2;
            foreach (int angle in LabelGeometry.CandidateAngles)
            {
                yield return new PlaceLabelPlacement(label, iconBox, LabelGeometry.PlaceBox(label.Location, size, angle, distance), angle, 0.5f);
            }
        }
    }

    public class PlaceLabel : ILabel
    {
        public PlaceLabel(object mapElement, string name, IPointF2 location, PlaceLabelPlacementStrategy strategy)
        {
            this.MapElement = mapElement;
            this.Name = name;
            this.Location = location;
            this.Strategy = strategy;
        }

        public object MapElement { get; private set; }

        public string Name { get; private set; }

        public bool HasName
        {
            get { return !string.IsNullOrEmpty(this.Name); }
        }

        public IPointF2 Location { get; private set; }

        public PlaceLabelPlacementStrategy Strategy { get; private set; }

        public IEnumerable<ILabelPlacement> ListPlacementCandidates()
        {
            return this.Strategy.ListPlacementCandidates(this);
        }
    }

    public class PlaceLabelPlacement : ILabelPlacement
    {
        private readonly Bounds2 iconMbr;

        public PlaceLabelPlacement(PlaceLabel label, Bounds2 iconMbr, Bounds2 nameLabelMbr, int namePositionAngle, float nameHorizontalPosition)
        {
            this.Label = label;
            this.iconMbr = iconMbr;
            this.NameLabelMbr = nameLabelMbr;
            this.IsNameHidden = nameLabelMbr == null;
            this.NamePositionAngle = namePositionAngle;
            this.NameHorizontalPosition = nameHorizontalPosition;
        }

        public PlaceLabel Label { get; private set; }

        ILabel ILabelPlacement.Label
        {
            get { return this.Label; }
        }

        public int PlacementId { get; set; }

        public bool IsNameHidden { get; private set; }

        public Bounds2 NameLabelMbr { get; private set; }

        public int NamePositionAngle { get; private set; }

        public float NameHorizontalPosition { get; private set; }

        public IEnumerable<Bounds2> Mbrs
        {
            get
            {
                yield return this.iconMbr;
                if (this.NameLabelMbr != null)
                {
                    yield return this.NameLabelMbr;
                }
            }
        }
    }
}
