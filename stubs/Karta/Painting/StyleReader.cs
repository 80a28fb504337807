// Stand-in for the missing Karta renderer: reads painting values (colours, widths, fonts) from a paint styling bag.
using System;
using System.Drawing;
using System.Globalization;
using Brejc.Cartography;

namespace Karta.Painting
{
    public static class StyleReader
    {
        public static float GetFloat(PaintStyling style, string name, float defaultValue)
        {
            object value = style == null ? null : style.Get<object>(name, null);
            return value == null ? defaultValue : Convert.ToSingle(value, CultureInfo.InvariantCulture);
        }

        public static bool GetBool(PaintStyling style, string name, bool defaultValue)
        {
            object value = style == null ? null : style.Get<object>(name, null);
            return value == null ? defaultValue : Convert.ToBoolean(value, CultureInfo.InvariantCulture);
        }

        public static string GetString(PaintStyling style, string name, string defaultValue)
        {
            object value = style == null ? null : style.Get<object>(name, null);
            return value == null ? defaultValue : Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        public static T GetEnum<T>(PaintStyling style, string name, T defaultValue)
        {
            object value = style == null ? null : style.Get<object>(name, null);
            if (value == null)
            {
                return defaultValue;
            }

            if (value is string)
            {
                return (T)Enum.Parse(typeof(T), (string)value, true);
            }

            return (T)Enum.ToObject(typeof(T), Convert.ToInt32(value, CultureInfo.InvariantCulture));
        }

        // A colour given as an ARGB integer (an alpha of 0 with some colour means opaque) or a Color, times the opacity value.
        public static Color GetColor(PaintStyling style, string colorName, string opacityName, Color defaultColor)
        {
            object value = style == null ? null : style.Get<object>(colorName, null);
            Color color = defaultColor;
            if (value is Color)
            {
                color = (Color)value;
            }
            else if (value != null)
            {
                int argb = Convert.ToInt32(value, CultureInfo.InvariantCulture);
                int alpha = (argb >> 24) & 0xFF;
                if (alpha == 0 && (argb & 0xFFFFFF) != 0)
                {
                    alpha = 255;
                }

                color = Color.FromArgb(alpha, (argb >> 16) & 0xFF, (argb >> 8) & 0xFF, argb & 0xFF);
            }

            float opacity = GetFloat(style, opacityName, 1);
            return Color.FromArgb((int)Math.Round(Math.Max(0, Math.Min(1, opacity)) * color.A), color);
        }

        public static Color PenColor(PaintStyling style)
        {
            return GetColor(style, "pen-color", "pen-opacity", Color.Black);
        }

        public static Color FillColor(PaintStyling style)
        {
            return GetColor(style, "fill-color", "fill-opacity", Color.Black);
        }

        public static Color FontColor(PaintStyling style)
        {
            return GetColor(style, "font-color", "font-opacity", Color.Black);
        }

        public static Color TextOutlineColor(PaintStyling style)
        {
            return GetColor(style, "text-outline-color", "text-outline-opacity", Color.White);
        }

        public static float PenWidth(PaintStyling style)
        {
            return GetFloat(style, "pen-width", 1);
        }

        public static float FontSize(PaintStyling style)
        {
            return GetFloat(style, "font-size", 8);
        }

        public static string FontFamily(PaintStyling style)
        {
            return GetString(style, "font-family", "Arial");
        }

        public static FontStyle FontStyle(PaintStyling style)
        {
            FontStyle fontStyle = System.Drawing.FontStyle.Regular;
            if (GetBool(style, "font-bold", false))
            {
                fontStyle |= System.Drawing.FontStyle.Bold;
            }

            if (GetBool(style, "font-italic", false))
            {
                fontStyle |= System.Drawing.FontStyle.Italic;
            }

            return fontStyle;
        }

        public static float TextOutlineWidth(PaintStyling style)
        {
            return GetFloat(style, "text-outline-width", 0);
        }

        public static DashStyle LineStyle(PaintStyling style)
        {
            return GetEnum(style, "line-style", DashStyle.Solid);
        }
    }
}
