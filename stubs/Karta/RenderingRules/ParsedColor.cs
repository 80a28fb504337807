// Stand-in for the missing Karta map engine: a color written as in rulesets (#RRGGBB, #RGB, #AARRGGBB or a color name).
using System;
using System.Drawing;
using System.Globalization;

namespace Karta.RenderingRules
{
    public enum ParsedColorResultMode
    {
        Standard,
        Invalid,
    }

    public class ParsedColor
    {
        private ParsedColor(ParsedColorResultMode resultMode, int argb)
        {
            this.ResultMode = resultMode;
            this.Argb = argb;
        }

        public ParsedColorResultMode ResultMode { get; private set; }

        public int Argb { get; private set; }

        public static ParsedColor Parse(string text)
        {
            text = text.Trim();
            int argb;
            if (text.Length == 9 && text[0] == '#' && int.TryParse(text.Substring(1), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out argb))
            {
                return new ParsedColor(ParsedColorResultMode.Standard, argb);
            }

            Color color;
            return RenderingPropertyValue.TryParseColor(text, out color)
                ? new ParsedColor(ParsedColorResultMode.Standard, color.ToArgb())
                : new ParsedColor(ParsedColorResultMode.Invalid, 0);
        }
    }
}
