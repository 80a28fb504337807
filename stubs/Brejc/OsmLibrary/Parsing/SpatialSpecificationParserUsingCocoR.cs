// Stand-in for the missing Brejc.OsmLibrary library: the parser of the search query language
// (expr := and {OR and}; and := not {AND not}; not := NOT not | "(" expr ")" | key [("=" | "!=") value]).
using System;
using System.Collections.Generic;
using System.Text;
using Brejc.Common.Parsing;
using Brejc.OsmLibrary.Specifications;

namespace Brejc.OsmLibrary.Parsing
{
    public class SpatialSpecificationParserUsingCocoR : IParser<ISpatialSpecification>
    {
        private readonly SpatialFunctionsRegistry functionsRegistry;
        private List<KeyValuePair<int, string>> tokens;
        private int index;

        public SpatialSpecificationParserUsingCocoR(SpatialFunctionsRegistry functionsRegistry)
        {
            this.functionsRegistry = functionsRegistry;
        }

        public ISpatialSpecification Value { get; private set; }

        public bool Parse(string text, ParsingContext context)
        {
            this.Value = null;
            try
            {
                this.tokens = Tokenize(text ?? string.Empty);
                this.index = 0;
                ISpatialSpecification spec = this.ParseOr();
                if (this.index < this.tokens.Count)
                {
                    throw new FormatException("unexpected '" + this.tokens[this.index].Value + "'");
                }

                this.Value = spec;
                return true;
            }
            catch (FormatException ex)
            {
                int column = this.tokens != null && this.index < this.tokens.Count ? this.tokens[this.index].Key + 1 : (text ?? string.Empty).Length + 1;
                context.AddError(new TextPosition(1, column), ex.Message);
                return false;
            }
        }

        private static List<KeyValuePair<int, string>> Tokenize(string text)
        {
            List<KeyValuePair<int, string>> result = new List<KeyValuePair<int, string>>();
            int i = 0;
            while (i < text.Length)
            {
                char c = text[i];
                if (char.IsWhiteSpace(c))
                {
                    i++;
                }
                else if (c == '(' || c == ')' || c == '=')
                {
                    result.Add(new KeyValuePair<int, string>(i, c.ToString()));
                    i++;
                }
                else if (c == '!' && i + 1 < text.Length && text[i + 1] == '=')
                {
                    result.Add(new KeyValuePair<int, string>(i, "!="));
                    i += 2;
                }
                else if (c == '"' || c == '\'')
                {
                    int end = text.IndexOf(c, i + 1);
                    if (end < 0)
                    {
                        throw new FormatException("unterminated string");
                    }

                    result.Add(new KeyValuePair<int, string>(i, "\u0001" + text.Substring(i + 1, end - i - 1)));
                    i = end + 1;
                }
                else
                {
                    StringBuilder word = new StringBuilder();
                    int start = i;
                    while (i < text.Length && !char.IsWhiteSpace(text[i]) && "()=!\"'".IndexOf(text[i]) < 0)
                    {
                        word.Append(text[i++]);
                    }

                    if (word.Length == 0)
                    {
                        throw new FormatException("unexpected '" + c + "'");
                    }

                    result.Add(new KeyValuePair<int, string>(start, word.ToString()));
                }
            }

            return result;
        }

        private string Peek()
        {
            return this.index < this.tokens.Count ? this.tokens[this.index].Value : null;
        }

        private bool Accept(string keyword)
        {
            if (string.Equals(this.Peek(), keyword, StringComparison.OrdinalIgnoreCase))
            {
                this.index++;
                return true;
            }

            return false;
        }

        private ISpatialSpecification ParseOr()
        {
            ISpatialSpecification left = this.ParseAnd();
            while (this.Accept("OR"))
            {
                left = new OrSpecification(left, this.ParseAnd());
            }

            return left;
        }

        private ISpatialSpecification ParseAnd()
        {
            ISpatialSpecification left = this.ParseNot();
            while (this.Accept("AND"))
            {
                left = new AndSpecification(left, this.ParseNot());
            }

            return left;
        }

        private ISpatialSpecification ParseNot()
        {
            if (this.Accept("NOT"))
            {
                return new NotSpecification(this.ParseNot());
            }

            if (this.Accept("("))
            {
                ISpatialSpecification inner = this.ParseOr();
                if (!this.Accept(")"))
                {
                    throw new FormatException("')' expected");
                }

                return inner;
            }

            string key = this.ReadWord("tag key expected");
            bool negated = this.Accept("!=");
            if (negated || this.Accept("="))
            {
                return new TagSpecification(key, this.ReadWord("tag value expected"), negated);
            }

            return new TagSpecification(key, null, false);
        }

        private string ReadWord(string error)
        {
            string token = this.Peek();
            if (token == null || token == "(" || token == ")" || token == "=" || token == "!=")
            {
                throw new FormatException(error);
            }

            this.index++;
            return token.TrimStart('\u0001');
        }
    }
}
