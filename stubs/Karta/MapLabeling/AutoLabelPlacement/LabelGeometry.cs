// Stand-in for the missing Karta renderer: where a text box goes when placed at an angle around a point.
using System.Drawing;
using Brejc.Cartography;
using Brejc.Geometry;
using Karta.Painting;

namespace Karta.MapLabeling.AutoLabelPlacement
{
    internal static class LabelGeometry
    {
        // The candidate angles, the preferred first: right, left, above, below, then the diagonals.
        public static readonly int[] CandidateAngles = { 0, 180, 90, 270, 45, 135, 315, 225 };

        public static SizeF MeasureText(ITextFormatterFactory textFormatterFactory, string text, PaintStyling style, float maxWidth)
        {
            if (string.IsNullOrEmpty(text))
            {
                return SizeF.Empty;
            }

            return textFormatterFactory.MeasureText(text, style, maxWidth);
        }

        // The box of a text of the given size placed at the given angle (counter-clockwise, 0 = right) and distance from a point (view coordinates, y down).
        public static Bounds2 PlaceBox(IPointF2 point, SizeF size, int angle, float distance)
        {
            float x;
            float y;
            switch (angle)
            {
                case 0:
                    x = point.X + distance;
                    y = point.Y - size.Height / 2;
                    break;
                case 180:
                    x = point.X - distance - size.Width;
                    y = point.Y - size.Height / 2;
                    break;
                case 90:
                    x = point.X - size.Width / 2;
                    y = point.Y - distance - size.Height;
                    break;
                case 270:
                    x = point.X - size.Width / 2;
                    y = point.Y + distance;
                    break;
                case 45:
                    x = point.X + distance * 0.7f;
                    y = point.Y - distance * 0.7f - size.Height;
                    break;
                case 135:
                    x = point.X - distance * 0.7f - size.Width;
                    y = point.Y - distance * 0.7f - size.Height;
                    break;
                case 225:
                    x = point.X - distance * 0.7f - size.Width;
                    y = point.Y + distance * 0.7f;
                    break;
                default:
                    x = point.X + distance * 0.7f;
                    y = point.Y + distance * 0.7f;
                    break;
            }

            return new Bounds2(x, y, x + size.Width, y + size.Height);
        }

        public static Bounds2 IconBox(IPointF2 point, float iconWidth, float iconHeight)
        {
            return new Bounds2(point.X - iconWidth / 2, point.Y - iconHeight / 2, point.X + iconWidth / 2, point.Y + iconHeight / 2);
        }
    }
}
