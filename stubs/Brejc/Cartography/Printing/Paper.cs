// Stand-in for the missing Brejc.Cartography library: paper, paper sizes and margins (in millimetres) used for printing bounds.
using System;
using System.Collections.Generic;
using System.Globalization;
using Brejc.Common.Parsing;
using Brejc.Common.Props;
using Brejc.Geometry;

namespace Brejc.Cartography.Printing
{
    public enum PaperOrientation
    {
        LANDSCAPE,
        PORTRAIT,
    }

    // FixedPaperSize: a paper at a map scale; FixedMap: a fixed map area.
    public enum PrintingBoundsDefinitionMode
    {
        FixedPaperSize,
        FixedMap,
    }

    public class PaperSize
    {
        private readonly string name;
        private readonly float paperWidth;
        private readonly float paperHeight;

        public PaperSize(string name, float paperWidth, float paperHeight)
        {
            this.name = name;
            this.paperWidth = paperWidth;
            this.paperHeight = paperHeight;
        }

        public string Name
        {
            get { return this.name; }
        }

        public float PaperWidth
        {
            get { return this.paperWidth; }
        }

        public float PaperHeight
        {
            get { return this.paperHeight; }
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "{0} ({1}x{2} mm)", this.name ?? "custom", this.paperWidth, this.paperHeight);
        }
    }

    public class PaperMargins
    {
        public PaperMargins(float left, float top, float right, float bottom)
        {
            this.Left = left;
            this.Top = top;
            this.Right = right;
            this.Bottom = bottom;
        }

        // Bounds2 as the set-paper command parses it: left, top, right, bottom.
        public PaperMargins(Bounds2 margins)
            : this((float)margins.MinX, (float)margins.MinY, (float)margins.MaxX, (float)margins.MaxY)
        {
        }

        public float Left { get; private set; }

        public float Top { get; private set; }

        public float Right { get; private set; }

        public float Bottom { get; private set; }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "{0},{1},{2},{3}", this.Left, this.Top, this.Right, this.Bottom);
        }
    }

    // Stored in the user settings as "<width>x<height>[ <size name>];<orientation>;<left>,<top>,<right>,<bottom>".
    public class Paper : ISelfDescribingType
    {
        public Paper()
        {
            this.Size = PaperSizesRegistry.A4;
            this.Margins = new PaperMargins(10, 10, 10, 10);
            this.Orientation = PaperOrientation.LANDSCAPE;
        }

        public PaperSize Size { get; set; }

        public PaperMargins Margins { get; set; }

        public PaperOrientation Orientation { get; set; }

        // The paper's width and height as oriented.
        public float PaperWidth
        {
            get
            {
                float longSide = Math.Max(this.Size.PaperWidth, this.Size.PaperHeight);
                float shortSide = Math.Min(this.Size.PaperWidth, this.Size.PaperHeight);
                return this.Orientation == PaperOrientation.LANDSCAPE ? longSide : shortSide;
            }
        }

        public float PaperHeight
        {
            get
            {
                float longSide = Math.Max(this.Size.PaperWidth, this.Size.PaperHeight);
                float shortSide = Math.Min(this.Size.PaperWidth, this.Size.PaperHeight);
                return this.Orientation == PaperOrientation.LANDSCAPE ? shortSide : longSide;
            }
        }

        public float PaperPrintingWidth
        {
            get { return this.PaperWidth - this.Margins.Left - this.Margins.Right; }
        }

        public float PaperPrintingHeight
        {
            get { return this.PaperHeight - this.Margins.Top - this.Margins.Bottom; }
        }

        public string TypeHumanName
        {
            get { return "paper"; }
        }

        public string SerializeToString()
        {
            return string.Format(
                CultureInfo.InvariantCulture,
                "{0}x{1}{2};{3};{4}",
                this.Size.PaperWidth,
                this.Size.PaperHeight,
                this.Size.Name != null ? " " + this.Size.Name : string.Empty,
                this.Orientation.ToString().ToLowerInvariant(),
                this.Margins);
        }

        public void Parse(string text, ParsingContext context)
        {
            string[] parts = text.Split(';');
            if (parts.Length != 3)
                throw new FormatException(string.Format(CultureInfo.InvariantCulture, "'{0}' is not a valid paper.", text));

            string[] size = parts[0].Split(new[] { 'x', ' ' }, 3);
            string[] margins = parts[2].Split(',');
            this.Size = new PaperSize(size.Length > 2 ? size[2] : null, ParseFloat(size[0]), ParseFloat(size[1]));
            this.Orientation = (PaperOrientation)Enum.Parse(typeof(PaperOrientation), parts[1], true);
            this.Margins = new PaperMargins(ParseFloat(margins[0]), ParseFloat(margins[1]), ParseFloat(margins[2]), ParseFloat(margins[3]));
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "{0}, {1}, margins {2}", this.Size, this.Orientation.ToString().ToLowerInvariant(), this.Margins);
        }

        private static float ParseFloat(string text)
        {
            return float.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture);
        }
    }

    // The named paper sizes (ISO A series and the North American sizes), in millimetres.
    public class PaperSizesRegistry
    {
        private readonly Dictionary<string, PaperSize> sizes = new Dictionary<string, PaperSize>(StringComparer.OrdinalIgnoreCase);

        public static readonly PaperSize A4 = new PaperSize("A4", 210, 297);

        public PaperSizesRegistry()
        {
            this.Register(new PaperSize("A0", 841, 1189));
            this.Register(new PaperSize("A1", 594, 841));
            this.Register(new PaperSize("A2", 420, 594));
            this.Register(new PaperSize("A3", 297, 420));
            this.Register(A4);
            this.Register(new PaperSize("A5", 148, 210));
            this.Register(new PaperSize("A6", 105, 148));
            this.Register(new PaperSize("Letter", 215.9f, 279.4f));
            this.Register(new PaperSize("Legal", 215.9f, 355.6f));
            this.Register(new PaperSize("Tabloid", 279.4f, 431.8f));
        }

        public bool HasType(string type)
        {
            return this.sizes.ContainsKey(type);
        }

        public PaperSize GetType(string type)
        {
            return this.sizes[type];
        }

        private void Register(PaperSize size)
        {
            this.sizes.Add(size.Name, size);
        }
    }
}
