// Stand-in for the missing Brejc.OsmLibrary library: numbers that depend on the map zoom (or another reference value).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Brejc.OsmLibrary.Properties
{
    public interface IZoomValueEvaluationContext
    {
        double CurrentZoom { get; }

        double ReferenceValue { get; }

        void SetReferenceValue(double value);
    }

    /// <summary>
    /// A number given either as a constant ("2.5") or as "reference:value" pairs separated by semicolons
    /// ("10:1;14:3;17:6"), interpolated linearly between the pairs and held constant outside them.
    /// </summary>
    public class NumericZoomableValue
    {
        private readonly List<KeyValuePair<double, double>> points = new List<KeyValuePair<double, double>>();

        public NumericZoomableValue(double value)
        {
            this.points.Add(new KeyValuePair<double, double>(0, value));
        }

        private NumericZoomableValue()
        {
        }

        public bool IsConstant
        {
            get { return this.points.Count == 1; }
        }

        public static NumericZoomableValue Parse(string definition)
        {
            NumericZoomableValue result = new NumericZoomableValue();
            string[] parts = definition.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 1 && !parts[0].Contains(":"))
            {
                result.points.Add(new KeyValuePair<double, double>(0, ParseNumber(parts[0])));
                return result;
            }

            foreach (string part in parts)
            {
                string[] pair = part.Split(':');
                if (pair.Length != 2)
                {
                    throw new FormatException("Invalid zoomable value: '" + definition + "'");
                }

                result.points.Add(new KeyValuePair<double, double>(ParseNumber(pair[0]), ParseNumber(pair[1])));
            }

            if (result.points.Count == 0)
            {
                throw new FormatException("Invalid zoomable value: '" + definition + "'");
            }

            result.points.Sort((a, b) => a.Key.CompareTo(b.Key));
            return result;
        }

        public double CalculateValue(IZoomValueEvaluationContext context)
        {
            return this.CalculateValue(context.CurrentZoom);
        }

        public double CalculateValueUsingReferenceValue(IZoomValueEvaluationContext context)
        {
            return this.CalculateValue(context.ReferenceValue);
        }

        public double CalculateValue(double reference)
        {
            if (reference <= this.points[0].Key)
            {
                return this.points[0].Value;
            }

            for (int i = 1; i < this.points.Count; i++)
            {
                KeyValuePair<double, double> a = this.points[i - 1];
                KeyValuePair<double, double> b = this.points[i];
                if (reference <= b.Key)
                {
                    return a.Value + ((b.Value - a.Value) * (reference - a.Key) / (b.Key - a.Key));
                }
            }

            return this.points[this.points.Count - 1].Value;
        }

        public override string ToString()
        {
            if (this.IsConstant)
            {
                return this.points[0].Value.ToString(CultureInfo.InvariantCulture);
            }

            return string.Join(";", this.points.Select(p => string.Format(CultureInfo.InvariantCulture, "{0}:{1}", p.Key, p.Value)));
        }

        private static double ParseNumber(string text)
        {
            return double.Parse(text.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture);
        }
    }
}
