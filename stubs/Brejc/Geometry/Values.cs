// Stand-in for the missing Brejc.Geometry library: angles, colours and small math helpers.
using System;
using System.Drawing;
using System.Globalization;

namespace Brejc.Geometry
{
    public struct Angular
    {
        private readonly double angle;

        public Angular(double angle)
        {
            this.angle = angle;
        }

        public double Angle
        {
            get { return this.angle; }
        }

        public static explicit operator double(Angular value)
        {
            return value.angle;
        }

        public override string ToString()
        {
            return this.angle.ToString(CultureInfo.InvariantCulture);
        }
    }

    public struct GisColor
    {
        private readonly int argb;

        public GisColor(int argb)
        {
            this.argb = argb;
        }

        public int Argb
        {
            get { return this.argb; }
        }

        public int Rgb
        {
            get { return this.argb & 0xffffff; }
        }

        public byte A
        {
            get { return (byte)(this.argb >> 24); }
        }

        public byte R
        {
            get { return (byte)(this.argb >> 16); }
        }

        public byte G
        {
            get { return (byte)(this.argb >> 8); }
        }

        public byte B
        {
            get { return (byte)this.argb; }
        }

        public static GisColor FromArgb(int a, int r, int g, int b)
        {
            return new GisColor((a << 24) | (r << 16) | (g << 8) | b);
        }

        public static GisColor FromRgb(int r, int g, int b)
        {
            return FromArgb(255, r, g, b);
        }

        // Parses "#RRGGBB", "#AARRGGBB" or a .NET colour name ("red", "LightGreen").
        public static GisColor Parse(string value)
        {
            value = value.Trim();
            if (value.StartsWith("#", StringComparison.Ordinal))
            {
                int parsed = int.Parse(value.Substring(1), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
                if (value.Length == 7)
                    parsed |= unchecked((int)0xff000000);
                return new GisColor(parsed);
            }

            Color named = Color.FromName(value);
            if (!named.IsKnownColor)
                throw new FormatException(string.Format(CultureInfo.InvariantCulture, "'{0}' is not a valid color.", value));
            return new GisColor(named.ToArgb());
        }

        public GisColor Mix(GisColor other, double ratio)
        {
            return FromArgb(
                MixComponent(this.A, other.A, ratio),
                MixComponent(this.R, other.R, ratio),
                MixComponent(this.G, other.G, ratio),
                MixComponent(this.B, other.B, ratio));
        }

        public GisColor ToGrayscale()
        {
            int gray = (int)Math.Round(0.299 * this.R + 0.587 * this.G + 0.114 * this.B);
            return FromArgb(this.A, gray, gray, gray);
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "#{0:X2}{1:X2}{2:X2}{3:X2}", this.A, this.R, this.G, this.B);
        }

        private static int MixComponent(byte a, byte b, double ratio)
        {
            return Math.Max(0, Math.Min(255, (int)Math.Round(a * (1 - ratio) + b * ratio)));
        }
    }

    public static class MathExt
    {
        public const double Epsilon = 1e-10;

        public static bool AlmostEquals(double a, double b)
        {
            return Math.Abs(a - b) < Epsilon;
        }

        public static bool IsNotZero(double value)
        {
            return Math.Abs(value) >= Epsilon;
        }
    }

    public static class GeometryUtils
    {
        // True when (x2, y2) lies left of the directed line from (x0, y0) to (x1, y1).
        public static bool IsLeft(float x0, float y0, float x1, float y1, float x2, float y2)
        {
            return (x1 - x0) * (y2 - y0) - (x2 - x0) * (y1 - y0) > 0;
        }
    }
}
