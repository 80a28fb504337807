// Parsers that turn command argument text into Maperitive's argument types (registered in CommandsExtension).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Brejc.Common.Commands;
using Brejc.Common.FileSystem;
using Brejc.Geometry;
using TreasureChest;

namespace Maperitive.Scripting.TypeParsers
{
    /// <summary>Angles in degrees, e.g. "45" or "45.5°".</summary>
    public class AngularTypeParser : ICommandArgumentTypeParser
    {
        public object Parse(Type type, string text)
        {
            // Surrounding whitespace is removed, then every trailing '°', 'd' or 'D'. So "45.5°"
            // gives 45.5, " 90d " gives 90, and "45dd" also gives 45. Numbers use the invariant
            // culture, so the decimal separator is always '.'.
            string value = text.Trim().TrimEnd('°', 'd', 'D');
            return new Angular(double.Parse(value, NumberStyles.Float, CultureInfo.InvariantCulture));
        }
    }

    /// <summary>Rectangles as "minx,miny,maxx,maxy".</summary>
    public class Bounds2TypeParser : ICommandArgumentTypeParser
    {
        public object Parse(Type type, string text)
        {
            // Exactly four numbers, taken in that order and used as they are, with no normalizing.
            double[] values = NumberListParser.Parse(text, 4);
            return new Bounds2(values[0], values[1], values[2], values[3]);
        }
    }

    /// <summary>Geometry bounds as "minlon,minlat,maxlon,maxlat" (WGS 84).</summary>
    public class ClippingBoundsTypeParser : ICommandArgumentTypeParser
    {
        private const int Wgs84Srid = 4326;

        public object Parse(Type type, string text)
        {
            double[] values = NumberListParser.Parse(text, 4);
            Bounds2 bounds = new Bounds2(values[0], values[1], values[2], values[3]);
            // Unlike Bounds2TypeParser, the rectangle is normalized before it is tied to SRID
            // 4326.
            bounds.Normalize();
            return new RectangularGeometryBounds(Wgs84Srid, bounds);
        }
    }

    /// <summary>A list of files separated by ';'; a name with wildcards adds the matching files. Relative names follow the script's current folder.</summary>
    public class FileSetTypeParser : ICommandArgumentTypeParser
    {
        private readonly IChest chest;

        public FileSetTypeParser(IChest chest)
        {
            this.chest = chest;
        }

        public object Parse(Type type, string text)
        {
            FileSet fileSet = new FileSet();
            // The shell context is leased for the whole parse and returned when the using block
            // ends. Its ConvertToFullPath resolves every entry against the script's folder.
            using (Lease<CommandShellContext> shellContext = this.chest.Fetch<CommandShellContext>())
            {
                // Empty pieces from ";;" or a trailing ';' are skipped.
                foreach (string entry in text.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    string fileName = shellContext.Instance.ConvertToFullPath(entry.Trim());
                    // A name without '*' or '?' is added without checking that the file exists.
                    if (fileName.IndexOfAny(new[] { '*', '?' }) < 0)
                    {
                        fileSet.AddFile(fileName);
                        continue;
                    }

                    // The directory part goes to Directory.GetFiles as it is, and only the
                    // file-name part acts as the search pattern. For example, "C:\maps\*.osm"
                    // lists the .osm files directly in C:\maps. A pattern that matches nothing
                    // adds no files.
                    List<string> matches = new List<string>(Directory.GetFiles(Path.GetDirectoryName(fileName), Path.GetFileName(fileName)));
                    // Sorting by ordinal, ignoring case, makes the order of added files
                    // independent of the order the file system returns them in.
                    matches.Sort(StringComparer.OrdinalIgnoreCase);
                    foreach (string match in matches)
                    {
                        fileSet.AddFile(match);
                    }
                }
            }

            return fileSet;
        }
    }

    /// <summary>Colors as "#RRGGBB", "#AARRGGBB" or a color name.</summary>
    public class GisColorTypeParser : ICommandArgumentTypeParser
    {
        public object Parse(Type type, string text)
        {
            return GisColor.Parse(text);
        }
    }

    /// <summary>Screen positions on the map display as "x,y" (in pixels).</summary>
    public class MousePositionTypeParser : ICommandArgumentTypeParser
    {
        public object Parse(Type type, string text)
        {
            double[] values = NumberListParser.Parse(text, 2);
            // Both values are parsed as double and then narrowed to float pixels.
            return new Karta.MapControlling.MousePosition((float)values[0], (float)values[1]);
        }
    }

    public class UriTypeParser : ICommandArgumentTypeParser
    {
        public object Parse(Type type, string text)
        {
            // Only absolute URIs are accepted. Relative text such as "data/a.osm" makes the Uri
            // constructor throw UriFormatException.
            return new Uri(text.Trim(), UriKind.Absolute);
        }
    }

    /// <summary>Durations as "hh:mm:ss" (or "d.hh:mm:ss"), or a plain number of seconds.</summary>
    public class TimeSpanTypeParser : ICommandArgumentTypeParser
    {
        public object Parse(Type type, string text)
        {
            double seconds;
            // A plain number is tried first and read as seconds, so "90" means 90 seconds and
            // "1.5" means 1.5 seconds. TimeSpan.Parse would have read "90" as 90 days. Only text
            // that is not a number goes on to TimeSpan.Parse.
            if (double.TryParse(text.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out seconds))
            {
                return TimeSpan.FromSeconds(seconds);
            }

            return TimeSpan.Parse(text.Trim(), CultureInfo.InvariantCulture);
        }
    }

    internal static class NumberListParser
    {
        public static double[] Parse(string text, int expectedCount)
        {
            // Parts are neither trimmed beforehand nor dropped when empty. So "1,2,3" fails the
            // count check, and "1,2,,4" passes the count but fails in double.Parse on the empty
            // part.
            string[] parts = text.Split(',');
            if (parts.Length != expectedCount)
            {
                throw new FormatException(string.Format(CultureInfo.InvariantCulture, "expected {0} comma-separated numbers", expectedCount));
            }

            double[] values = new double[expectedCount];
            for (int i = 0; i < expectedCount; i++)
            {
                values[i] = double.Parse(parts[i].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture);
            }

            return values;
        }
    }
}
