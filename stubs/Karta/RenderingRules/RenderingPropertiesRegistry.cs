// Stand-in for the missing Karta map engine: the rendering properties a ruleset may define, with their types and descriptions.
using System;
using System.Collections.Generic;
using Brejc.Common.Parsing;
using Brejc.Common.Props;

namespace Karta.RenderingRules
{
    public interface IRenderingPropertiesRegistry
    {
        IEnumerable<IPropertyDescriptor> ListRenderingProperties();
    }

    public class RenderingPropertiesRegistry : IRenderingPropertiesRegistry
    {
        private static readonly string[,] Known =
        {
            // id, value type, global/local, description
            { "map-background-color", "color", "global", "color of the map background" },
            { "map-background-opacity", "number", "global", "opacity of the map background (0 to 1)" },
            { "map-sea-color", "color", "global", "color of the sea" },
            { "fill-color", "color", "local", "color used to fill areas" },
            { "fill-opacity", "number", "local", "opacity of the fill (0 to 1)" },
            { "line-color", "color", "local", "color of lines and area outlines" },
            { "line-width", "zoomable number", "local", "width of lines (in pixels)" },
            { "line-opacity", "number", "local", "opacity of lines (0 to 1)" },
            { "line-style", "text", "local", "line dash style: solid, dash, dot, dashdot, dashlong, none" },
            { "line-start-cap", "text", "local", "line start cap: none, round, square" },
            { "line-end-cap", "text", "local", "line end cap: none, round, square" },
            { "line-join", "text", "local", "line join: round, bevel, miter" },
            { "line-offset", "zoomable number", "local", "offset of the line from the way (in pixels)" },
            { "border-color", "color", "local", "color of the line border" },
            { "border-width", "zoomable number", "local", "width of the line border (in pixels or as % of the line width)" },
            { "border-opacity", "number", "local", "opacity of the line border (0 to 1)" },
            { "border-style", "text", "local", "dash style of the line border" },
            { "text-func", "text", "local", "what text to draw: a tag name (default: name)" },
            { "text-color", "color", "local", "color of text" },
            { "text-opacity", "number", "local", "opacity of text (0 to 1)" },
            { "text-halo-color", "color", "local", "color of the halo around text" },
            { "text-halo-width", "zoomable number", "local", "width of the halo around text (in pixels or as % of the font size)" },
            { "text-halo-opacity", "number", "local", "opacity of the text halo (0 to 1)" },
            { "text-max-width", "number", "local", "maximum width of a text line (in characters)" },
            { "text-align-horizontal", "text", "local", "horizontal alignment of text: near, center, far" },
            { "text-align-vertical", "text", "local", "vertical alignment of text: near, center, far" },
            { "text-offset-horizontal", "zoomable number", "local", "horizontal offset of text (in pixels or %)" },
            { "text-offset-vertical", "zoomable number", "local", "vertical offset of text (in pixels or %)" },
            { "text-line-spacing", "number", "local", "spacing between text lines" },
            { "font-family", "text", "local", "font family of text" },
            { "font-size", "zoomable number", "local", "font size of text" },
            { "font-weight", "text", "local", "font weight: normal, bold" },
            { "font-style", "text", "local", "font style: normal, italic" },
            { "font-stretch", "number", "local", "horizontal stretch of the font" },
            { "icon-image", "text", "local", "file name of the icon image" },
            { "icon-width", "zoomable number", "local", "width of the icon (in pixels)" },
            { "icon-height", "zoomable number", "local", "height of the icon (in pixels)" },
            { "icon-opacity", "number", "local", "opacity of the icon (0 to 1)" },
            { "shape", "text", "local", "shape to draw: circle, square, triangle, diamond" },
            { "shape-size", "zoomable number", "local", "size of the shape (in pixels)" },
            { "shape-spacing", "zoomable number", "local", "spacing between shapes along a line (in pixels)" },
            { "shape-orientation", "number", "local", "rotation of the shape (in degrees)" },
            { "min-zoom", "number", "local", "the minimum zoom level at which the feature is drawn" },
            { "max-zoom", "number", "local", "the maximum zoom level at which the feature is drawn" },
            { "curved", "boolean", "local", "whether text follows the line" },
        };

        private readonly List<IPropertyDescriptor> descriptors = new List<IPropertyDescriptor>();
        private readonly Dictionary<string, string> valueTypes = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public RenderingPropertiesRegistry()
        {
            for (int i = 0; i < Known.GetLength(0); i++)
            {
                PropertyDescriptor descriptor = new PropertyDescriptor(Known[i, 0], typeof(string), new RenderingValueTypeHandler(Known[i, 1]), null);
                descriptor["rendering"] = Known[i, 2];
                descriptor["description"] = Known[i, 3];
                this.descriptors.Add(descriptor);
                this.valueTypes.Add(Known[i, 0], Known[i, 1]);
            }
        }

        public IEnumerable<IPropertyDescriptor> ListRenderingProperties()
        {
            return this.descriptors;
        }

        public bool IsKnownProperty(string name)
        {
            return this.valueTypes.ContainsKey(name);
        }

        /// <summary>
        /// Checks a value against the property type; returns an error message or null.
        /// </summary>
        public string ValidateValue(string name, RenderingPropertyValue value)
        {
            string valueType = this.valueTypes[name];
            string text = value.TextAt(0);
            double number;
            System.Drawing.Color color;
            if ((valueType == "number" || valueType == "zoomable number") && !RenderingPropertyValue.TryParseNumber(text, out number))
            {
                return string.Format("'{0}' is not a valid number for property '{1}'", value.Text, name);
            }

            if (valueType == "color" && !RenderingPropertyValue.TryParseColor(text, out color))
            {
                return string.Format("'{0}' is not a valid color for property '{1}'", value.Text, name);
            }

            return null;
        }

        private class RenderingValueTypeHandler : ITypeHandler
        {
            private readonly string humanName;

            public RenderingValueTypeHandler(string humanName)
            {
                this.humanName = humanName;
            }

            public Type NativeType
            {
                get { return typeof(string); }
            }

            public string TypeHumanName
            {
                get { return this.humanName; }
            }

            public string ValueToString(object value)
            {
                return (string)value;
            }

            public object ParseValue(string propertyId, string text, ParsingContext context)
            {
                return text;
            }
        }
    }
}
