// Property grid converters: show and edit Bounds2, PointD2 and PaperMargins as comma-separated numbers.
using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using Brejc.Cartography.Printing;
using Brejc.Geometry;

namespace Maperitive.Gui.WinFormsStuff
{
    /// <summary>
    /// Converts T to and from text of the form "a, b, c" in the invariant culture. Subclasses
    /// supply the number count and the order of the numbers, which must be the same in both
    /// directions.
    /// </summary>
    public abstract class NumberListTypeConverter<T> : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
        }

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            return destinationType == typeof(string) || base.CanConvertTo(context, destinationType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            string text = value as string;
            if (text == null)
            {
                // Non-string values go to the base TypeConverter, which throws
                // NotSupportedException for types it cannot convert.
                return base.ConvertFrom(context, culture, value);
            }

            // The culture argument is ignored. The decimal point is always "." and commas only
            // separate numbers, so "1.5, -2, 3e2, 4" gives [1.5, -2, 300, 4]. An empty or
            // non-numeric part makes double.Parse throw FormatException.
            double[] numbers = text.Split(',').Select(x => double.Parse(x.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture)).ToArray();
            // A wrong count is rejected: "1, 2, 3" for a four-number type throws "Expected 4
            // comma-separated numbers."
            if (numbers.Length != this.NumbersCount)
            {
                throw new FormatException(string.Format(CultureInfo.InvariantCulture, "Expected {0} comma-separated numbers.", this.NumbersCount));
            }

            return this.FromNumbers(numbers);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string) && value is T)
            {
                // Written in the same order and format that ConvertFrom reads, so the text
                // round-trips: a point (1.5, -2) becomes "1.5, -2".
                return string.Join(", ", this.ToNumbers((T)value).Select(x => x.ToString(CultureInfo.InvariantCulture)));
            }

            return base.ConvertTo(context, culture, value, destinationType);
        }

        protected abstract int NumbersCount { get; }

        protected abstract T FromNumbers(double[] numbers);

        protected abstract double[] ToNumbers(T value);
    }

    public class Bounds2TypeConverter : NumberListTypeConverter<Bounds2>
    {
        protected override int NumbersCount
        {
            get { return 4; }
        }

        protected override Bounds2 FromNumbers(double[] numbers)
        {
            // Takes the numbers in the order MinX, MinY, MaxX, MaxY, the same order ToNumbers
            // writes.
            return new Bounds2(numbers[0], numbers[1], numbers[2], numbers[3]);
        }

        protected override double[] ToNumbers(Bounds2 value)
        {
            return new[] { value.MinX, value.MinY, value.MaxX, value.MaxY };
        }
    }

    public class PointD2TypeConverter : NumberListTypeConverter<PointD2>
    {
        protected override int NumbersCount
        {
            get { return 2; }
        }

        protected override PointD2 FromNumbers(double[] numbers)
        {
            return new PointD2(numbers[0], numbers[1]);
        }

        protected override double[] ToNumbers(PointD2 value)
        {
            return new[] { value.X, value.Y };
        }
    }

    public class PaperMarginsTypeConverter : NumberListTypeConverter<PaperMargins>
    {
        protected override int NumbersCount
        {
            get { return 4; }
        }

        protected override PaperMargins FromNumbers(double[] numbers)
        {
            // The numbers are narrowed to float and read in the order left, top, right, bottom,
            // matching ToNumbers.
            return new PaperMargins((float)numbers[0], (float)numbers[1], (float)numbers[2], (float)numbers[3]);
        }

        protected override double[] ToNumbers(PaperMargins value)
        {
            return new double[] { value.Left, value.Top, value.Right, value.Bottom };
        }
    }
}
