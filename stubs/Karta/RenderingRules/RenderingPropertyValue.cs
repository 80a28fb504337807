// Stand-in for the missing Karta map engine: a rendering property value as written in a ruleset (number, color, text, or zoom-dependent "6:1;14:4").
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;

namespace Karta.RenderingRules
{
    public class RenderingPropertyValue
    {
        private readonly List<KeyValuePair<double, string>> zoomStops;

        public RenderingPropertyValue(string text)
        {
            this.Text = text.Trim();
            this.zoomStops = ParseZoomStops(this.Text);
        }

        public string Text { get; private set; }

        /// <summary>
        /// The text at a zoom level (for zoom-dependent values, the stop at or below the zoom).
        /// </summary>
        public string TextAt(double zoom)
        {
            if (this.zoomStops == null)
            {
                return this.Text;
            }

            string text = this.zoomStops[0].Value;
            foreach (var stop in this.zoomStops)
            {
                if (zoom >= stop.Key)
                {
                    text = stop.Value;
                }
            }

            return text;
        }

        /// <summary>
        /// The number at a zoom level; zoom-dependent values are interpolated linearly between stops.
        /// A percentage gives its fraction (25% -> 0.25).
        /// </summary>
        public double GetNumber(double zoom, double defaultValue)
        {
            if (this.zoomStops == null)
            {
                return ParseNumber(this.Text, defaultValue);
            }

            var first = this.zoomStops[0];
            var last = this.zoomStops[this.zoomStops.Count - 1];
            if (zoom <= first.Key)
            {
                return ParseNumber(first.Value, defaultValue);
            }

            if (zoom >= last.Key)
            {
                return ParseNumber(last.Value, defaultValue);
            }

            for (int i = 1; i < this.zoomStops.Count; i++)
            {
                var a = this.zoomStops[i - 1];
                var b = this.zoomStops[i];
                if (zoom <= b.Key)
                {
                    double va = ParseNumber(a.Value, defaultValue);
                    double vb = ParseNumber(b.Value, defaultValue);
                    return va + ((vb - va) * (zoom - a.Key) / (b.Key - a.Key));
                }
            }

            return ParseNumber(last.Value, defaultValue);
        }

        public Color GetColor(double zoom)
        {
            return ParseColor(this.TextAt(zoom));
        }

        public override string ToString()
        {
            return this.Text;
        }

        public static bool TryParseNumber(string text, out double value)
        {
            text = text.Trim();
            bool percentage = text.EndsWith("%", StringComparison.Ordinal);
            if (percentage)
            {
                text = text.Substring(0, text.Length - 1);
            }

            if (!double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value))
            {
                return false;
            }

            if (percentage)
            {
                value /= 100;
            }

            return true;
        }

        public static bool TryParseColor(string text, out Color color)
        {
            color = Color.Empty;
            text = text.Trim();
            try
            {
                if (text.StartsWith("#", StringComparison.Ordinal))
                {
                    color = ColorTranslator.FromHtml(text);
                    return true;
                }

                color = Color.FromName(text);
                return color.IsKnownColor;
            }
            catch (Exception)
            {
                return false;
            }
        }

        private static double ParseNumber(string text, double defaultValue)
        {
            double value;
            return TryParseNumber(text, out value) ? value : defaultValue;
        }

        private static Color ParseColor(string text)
        {
            Color color;
            return TryParseColor(text, out color) ? color : Color.Black;
        }

        private static List<KeyValuePair<double, string>> ParseZoomStops(string text)
        {
            if (text.IndexOf(':') < 0)
            {
                return null;
            }

            List<KeyValuePair<double, string>> stops = new List<KeyValuePair<double, string>>();
            foreach (string part in text.Split(';'))
            {
                int colon = part.IndexOf(':');
                double zoom;
                if (colon < 0 || !double.TryParse(part.Substring(0, colon).Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out zoom))
                {
                    return null;
                }

                stops.Add(new KeyValuePair<double, string>(zoom, part.Substring(colon + 1).Trim()));
            }

            stops.Sort((a, b) => a.Key.CompareTo(b.Key));
            return stops;
        }
    }
}
