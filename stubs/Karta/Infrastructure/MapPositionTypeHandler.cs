// Stand-in for the missing Karta map engine: writes a map position setting as "x,y,zoom" and reads it back.
using System;
using System.Globalization;
using Brejc.Common.Parsing;
using Brejc.Common.Props;

namespace Karta.Infrastructure
{
    public class MapPositionTypeHandler : ITypeHandler
    {
        public Type NativeType
        {
            get { return typeof(MapPosition); }
        }

        public string TypeHumanName
        {
            get { return "map position"; }
        }

        public string ValueToString(object value)
        {
            MapPosition position = (MapPosition)value;
            return string.Format(CultureInfo.InvariantCulture, "{0:R},{1:R},{2:R}", position.X, position.Y, position.Zoom);
        }

        public object ParseValue(string propertyId, string text, ParsingContext context)
        {
            string[] parts = text.Split(',');
            if (parts.Length != 3)
            {
                throw new FormatException("A map position is written as 'x,y,zoom': " + text);
            }

            return new MapPosition(
                double.Parse(parts[0], CultureInfo.InvariantCulture),
                double.Parse(parts[1], CultureInfo.InvariantCulture),
                double.Parse(parts[2], CultureInfo.InvariantCulture));
        }
    }
}
