// Stand-in for the missing Karta map engine: small helpers of the .mrules syntax (feature type names, draw types, selector detection).
using System;

namespace Karta.RenderingRules
{
    public static class RenderingRulesSyntax
    {
        public static FeatureType ParseFeatureType(string name)
        {
            switch (name.Trim().ToLowerInvariant())
            {
                case "point":
                case "points":
                    return FeatureType.Point;
                case "line":
                case "lines":
                    return FeatureType.Line;
                case "area":
                case "areas":
                    return FeatureType.Area;
                default:
                    return FeatureType.None;
            }
        }

        public static bool IsDrawType(string drawType)
        {
            switch (drawType.ToLowerInvariant())
            {
                case "fill":
                case "line":
                case "text":
                case "icon":
                case "shape":
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// True for a tag selector ("highway=primary", "@isOneOf(...)", "$featuretype(point)", "NOT x"),
        /// false for a list of feature names ("place city, place town*").
        /// </summary>
        public static bool LooksLikeSelector(string text)
        {
            if (text.IndexOf('=') >= 0 || text.IndexOf('@') >= 0 || text.IndexOf('$') >= 0 || text.IndexOf('(') >= 0)
            {
                return true;
            }

            foreach (string word in text.Split(' ', '\t'))
            {
                string upper = word.ToUpperInvariant();
                if (upper == "AND" || upper == "OR" || upper == "NOT")
                {
                    return true;
                }
            }

            return false;
        }
    }
}
