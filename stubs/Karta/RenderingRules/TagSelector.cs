// Stand-in for the missing Karta map engine: tag selectors of ruleset features ("landuse=forest OR natural=wood").
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using Brejc.OsmLibrary;

namespace Karta.RenderingRules
{
    /// <summary>
    /// A parsed selector: key=value, key!=value, key (has tag), key=* , NOT, AND, OR, parentheses,
    /// @isOneOf(key, v1, v2, ...), @isTrue(key), @isFalse(key), @isNumeric(key), $featuretype(point|line|area).
    /// </summary>
    public abstract class TagSelector
    {
        public abstract bool Matches(Tag[] tags, FeatureType type);

        /// <summary>
        /// Parses a selector; throws FormatException with a message when the text is not a selector.
        /// </summary>
        public static TagSelector Parse(string text)
        {
            SelectorParser parser = new SelectorParser(Tokenize(text));
            TagSelector selector = parser.ParseOr();
            if (!parser.AtEnd)
            {
                throw new FormatException(string.Format(CultureInfo.InvariantCulture, "Unexpected '{0}' in '{1}'", parser.Peek, text));
            }

            return selector;
        }

        public static bool WildcardMatch(string pattern, string value)
        {
            if (value == null)
            {
                return false;
            }

            if (pattern == "*")
            {
                return true;
            }

            if (pattern.EndsWith("*", StringComparison.Ordinal))
            {
                return value.StartsWith(pattern.Substring(0, pattern.Length - 1), StringComparison.OrdinalIgnoreCase);
            }

            return string.Equals(pattern, value, StringComparison.OrdinalIgnoreCase);
        }

        internal static string GetTagValue(Tag[] tags, string key)
        {
            if (tags != null)
            {
                foreach (Tag tag in tags)
                {
                    if (tag.Key == key)
                    {
                        return tag.Value;
                    }
                }
            }

            return null;
        }

        private static List<string> Tokenize(string text)
        {
            List<string> tokens = new List<string>();
            int i = 0;
            while (i < text.Length)
            {
                char c = text[i];
                if (char.IsWhiteSpace(c))
                {
                    i++;
                }
                else if (c == '(' || c == ')' || c == ',' || c == '=')
                {
                    tokens.Add(c.ToString());
                    i++;
                }
                else if (c == '!' && i + 1 < text.Length && text[i + 1] == '=')
                {
                    tokens.Add("!=");
                    i += 2;
                }
                else if (c == '"' || c == '\'')
                {
                    int end = text.IndexOf(c, i + 1);
                    if (end < 0)
                    {
                        throw new FormatException("Missing closing quote in '" + text + "'");
                    }

                    tokens.Add("\"" + text.Substring(i + 1, end - i - 1));
                    i = end + 1;
                }
                else
                {
                    StringBuilder word = new StringBuilder();
                    while (i < text.Length && !char.IsWhiteSpace(text[i]) && "()=,\"'".IndexOf(text[i]) < 0
                        && !(text[i] == '!' && i + 1 < text.Length && text[i + 1] == '='))
                    {
                        word.Append(text[i]);
                        i++;
                    }

                    tokens.Add(word.ToString());
                }
            }

            return tokens;
        }

        private static string Unquote(string token)
        {
            return token.StartsWith("\"", StringComparison.Ordinal) ? token.Substring(1) : token;
        }

        private class SelectorParser
        {
            private readonly List<string> tokens;
            private int position;

            public SelectorParser(List<string> tokens)
            {
                this.tokens = tokens;
            }

            public bool AtEnd
            {
                get { return this.position >= this.tokens.Count; }
            }

            public string Peek
            {
                get { return this.AtEnd ? null : this.tokens[this.position]; }
            }

            public TagSelector ParseOr()
            {
                TagSelector left = this.ParseAnd();
                while (this.IsKeyword("OR"))
                {
                    this.position++;
                    left = new BinarySelector(left, this.ParseAnd(), false);
                }

                return left;
            }

            private TagSelector ParseAnd()
            {
                TagSelector left = this.ParseUnary();
                while (this.IsKeyword("AND"))
                {
                    this.position++;
                    left = new BinarySelector(left, this.ParseUnary(), true);
                }

                return left;
            }

            private TagSelector ParseUnary()
            {
                if (this.IsKeyword("NOT"))
                {
                    this.position++;
                    return new NotSelector(this.ParseUnary());
                }

                string token = this.Next();
                if (token == "(")
                {
                    TagSelector inner = this.ParseOr();
                    this.Expect(")");
                    return inner;
                }

                if (token.StartsWith("@", StringComparison.Ordinal) || token.StartsWith("$", StringComparison.Ordinal))
                {
                    return this.ParseFunction(token);
                }

                string key = Unquote(token);
                if (this.Peek == "=" || this.Peek == "!=")
                {
                    bool negate = this.Next() == "!=";
                    string value = Unquote(this.Next());
                    TagSelector selector = new TagValueSelector(key, value == "*" ? null : new[] { value });
                    return negate ? (TagSelector)new NotSelector(selector) : selector;
                }

                return new TagValueSelector(key, null);
            }

            private TagSelector ParseFunction(string name)
            {
                this.Expect("(");
                List<string> args = new List<string>();
                while (this.Peek != ")")
                {
                    args.Add(Unquote(this.Next()));
                    if (this.Peek == ",")
                    {
                        this.position++;
                    }
                }

                this.Expect(")");
                switch (name.ToLowerInvariant())
                {
                    case "@isoneof":
                        if (args.Count < 2)
                        {
                            throw new FormatException("@isOneOf needs a key and at least one value");
                        }

                        return new TagValueSelector(args[0], args.GetRange(1, args.Count - 1).ToArray());
                    case "@istrue":
                        return new TagValueSelector(args[0], new[] { "yes", "true", "1" });
                    case "@isfalse":
                        return new TagValueSelector(args[0], new[] { "no", "false", "0" });
                    case "@isnumeric":
                        return new NumericSelector(args[0]);
                    case "$featuretype":
                        return new FeatureTypeSelector(args[0]);
                    default:
                        throw new FormatException("Unknown function '" + name + "'");
                }
            }

            private bool IsKeyword(string keyword)
            {
                return !this.AtEnd && string.Equals(this.tokens[this.position], keyword, StringComparison.OrdinalIgnoreCase);
            }

            private string Next()
            {
                if (this.AtEnd)
                {
                    throw new FormatException("Unexpected end of the selector");
                }

                return this.tokens[this.position++];
            }

            private void Expect(string token)
            {
                if (this.Next() != token)
                {
                    throw new FormatException("Expected '" + token + "'");
                }
            }
        }

        private class TagValueSelector : TagSelector
        {
            private readonly string key;
            private readonly string[] values;

            public TagValueSelector(string key, string[] values)
            {
                this.key = key;
                this.values = values;
            }

            public override bool Matches(Tag[] tags, FeatureType type)
            {
                string value = GetTagValue(tags, this.key);
                if (value == null)
                {
                    return false;
                }

                if (this.values == null)
                {
                    return true;
                }

                foreach (string candidate in this.values)
                {
                    if (string.Equals(candidate, value, StringComparison.Ordinal))
                    {
                        return true;
                    }
                }

                return false;
            }
        }

        private class NumericSelector : TagSelector
        {
            private readonly string key;

            public NumericSelector(string key)
            {
                this.key = key;
            }

            public override bool Matches(Tag[] tags, FeatureType type)
            {
                double number;
                string value = GetTagValue(tags, this.key);
                return value != null && double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out number);
            }
        }

        private class FeatureTypeSelector : TagSelector
        {
            private readonly FeatureType featureType;

            public FeatureTypeSelector(string typeName)
            {
                this.featureType = RenderingRulesSyntax.ParseFeatureType(typeName);
                if (this.featureType == FeatureType.None)
                {
                    throw new FormatException("Unknown feature type '" + typeName + "'");
                }
            }

            public override bool Matches(Tag[] tags, FeatureType type)
            {
                return (type & this.featureType) != 0;
            }
        }

        private class NotSelector : TagSelector
        {
            private readonly TagSelector inner;

            public NotSelector(TagSelector inner)
            {
                this.inner = inner;
            }

            public override bool Matches(Tag[] tags, FeatureType type)
            {
                return !this.inner.Matches(tags, type);
            }
        }

        private class BinarySelector : TagSelector
        {
            private readonly TagSelector left;
            private readonly TagSelector right;
            private readonly bool isAnd;

            public BinarySelector(TagSelector left, TagSelector right, bool isAnd)
            {
                this.left = left;
                this.right = right;
                this.isAnd = isAnd;
            }

            public override bool Matches(Tag[] tags, FeatureType type)
            {
                return this.isAnd
                    ? this.left.Matches(tags, type) && this.right.Matches(tags, type)
                    : this.left.Matches(tags, type) || this.right.Matches(tags, type);
            }
        }
    }
}
