// Stand-in for the missing Brejc.Common library: string helpers and extension methods.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace Brejc.Common
{
    public static class StringEx
    {
        public static string Concat<T>(this IEnumerable<T> items, Func<T, string> toString, string separator)
        {
            var sb = new StringBuilder();
            foreach (T item in items)
            {
                if (sb.Length > 0)
                {
                    sb.Append(separator);
                }

                sb.Append(toString(item));
            }

            return sb.ToString();
        }

        public static IList<string> SplitIntoLines(string text)
        {
            return text.Replace("\r\n", "\n").Replace('\r', '\n').Split('\n');
        }

        /// <summary>"MapDataLayer" becomes "map_data_layer".</summary>
        public static string ToUnderscoreName(this string name, CultureInfo culture)
        {
            var sb = new StringBuilder();
            for (int i = 0; i < name.Length; i++)
            {
                char c = name[i];
                if (char.IsUpper(c) && i > 0 && (char.IsLower(name[i - 1]) || (i + 1 < name.Length && char.IsLower(name[i + 1]))))
                {
                    sb.Append('_');
                }

                sb.Append(char.ToLower(c, culture));
            }

            return sb.ToString();
        }

        public static StringBuilder AppendList(this StringBuilder builder, IEnumerable items, string separator)
        {
            bool first = true;
            foreach (object item in items)
            {
                if (!first)
                {
                    builder.Append(separator);
                }

                builder.Append(item);
                first = false;
            }

            return builder;
        }
    }

    public static class FormattingUtils
    {
        private static readonly string[] Units = { "B", "KB", "MB", "GB", "TB" };

        /// <summary>1536 becomes "1.5 KB".</summary>
        public static string FormatByteSizeToString(long size, IFormatProvider formatProvider)
        {
            double value = size;
            int unit = 0;
            while (Math.Abs(value) >= 1024 && unit < Units.Length - 1)
            {
                value /= 1024;
                unit++;
            }

            return unit == 0
                ? string.Format(formatProvider, "{0} {1}", size, Units[0])
                : string.Format(formatProvider, "{0:0.#} {1}", value, Units[unit]);
        }
    }

    /// <summary>Packs several strings into one: each as its length, a colon and its text ("-1:" for null).</summary>
    public class BinaryStringEncoding
    {
        private readonly StringBuilder text;
        private int position;

        public BinaryStringEncoding()
        {
            this.text = new StringBuilder();
        }

        public BinaryStringEncoding(string encodedText)
        {
            this.text = new StringBuilder(encodedText ?? string.Empty);
        }

        public bool IsAtEnd
        {
            get { return this.position >= this.text.Length; }
        }

        public void Write(string value)
        {
            this.text.Append(value == null ? -1 : value.Length).Append(':').Append(value);
        }

        public string ReadString()
        {
            string all = this.text.ToString();
            int colon = all.IndexOf(':', this.position);
            if (colon < 0)
            {
                throw new FormatException("Invalid encoded string");
            }

            int length = int.Parse(all.Substring(this.position, colon - this.position), CultureInfo.InvariantCulture);
            this.position = colon + 1;
            if (length < 0)
            {
                return null;
            }

            string value = all.Substring(this.position, length);
            this.position += length;
            return value;
        }

        public override string ToString()
        {
            return this.text.ToString();
        }
    }
}
