// Stand-in for the missing Brejc.Common library: parses a command's argument text into typed argument values.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace Brejc.Common.Commands
{
    public interface ICommandArgumentsParser
    {
        /// <summary>
        /// Parses <c>name=value</c> pairs (values may be in double quotes), a lone value for the default argument
        /// or the whole text for the anonymous argument. A left-out argument not marked Optional takes the value of its
        /// scripting parameter. Returns the typed values by argument name.
        /// </summary>
        IDictionary<string, object> ParseArgs(ICommandInfo commandInfo, string argsText);
    }

    public class CommandArgumentsParser : ICommandArgumentsParser
    {
        private readonly ICommandArgumentTypeParser typeParser;
        private readonly IScriptingParametersRegistry scriptingParametersRegistry;

        /// <param name="typeParser">The type parsers registry, which is registered as the type parser too.</param>
        public CommandArgumentsParser(ICommandArgumentTypeParser typeParser, IScriptingParametersRegistry scriptingParametersRegistry)
        {
            this.typeParser = typeParser;
            this.scriptingParametersRegistry = scriptingParametersRegistry;
        }

        public IDictionary<string, object> ParseArgs(ICommandInfo commandInfo, string argsText)
        {
            var texts = new Dictionary<ICommandArgumentInfo, string>();
            argsText = (argsText ?? string.Empty).Trim();
            ICommandArgumentInfo anonymous = commandInfo.Arguments.FirstOrDefault(a => a.IsAnonymous);
            if (anonymous != null)
            {
                if (argsText.Length > 0)
                {
                    texts[anonymous] = Unquote(argsText);
                }
            }
            else
            {
                foreach (string token in Tokenize(argsText))
                {
                    AddToken(commandInfo, token, texts);
                }
            }

            var values = new Dictionary<string, object>();
            foreach (ICommandArgumentInfo arg in commandInfo.Arguments)
            {
                string text;
                object value;
                if (texts.TryGetValue(arg, out text))
                {
                    values[arg.ArgumentName] = this.ConvertValue(arg, text);
                }
                else if (this.scriptingParametersRegistry != null && !arg.IsOptional
                    && this.scriptingParametersRegistry.TryFetchValue(arg.ParameterType, arg.ArgumentType, out value))
                {
                    values[arg.ArgumentName] = ConvertFetchedValue(arg, value);
                }
                else if (arg.IsRequired)
                {
                    throw new CommandParsingException("Argument '{0}' is missing", arg.ArgumentName);
                }
            }

            return values;
        }

        private static void AddToken(ICommandInfo commandInfo, string token, IDictionary<ICommandArgumentInfo, string> texts)
        {
            ICommandArgumentInfo arg = null;
            string valueText = token;
            int eq = token.IndexOf('=');
            if (eq > 0 && token[0] != '"')
            {
                string name = token.Substring(0, eq).Trim();
                arg = commandInfo.Arguments.FirstOrDefault(
                    a => string.Equals(a.ArgumentName, name, StringComparison.OrdinalIgnoreCase)
                        || string.Equals(a.Alias, name, StringComparison.OrdinalIgnoreCase));
                if (arg != null)
                {
                    valueText = token.Substring(eq + 1);
                }
                else if (name.All(c => char.IsLetterOrDigit(c) || c == '-' || c == '_'))
                {
                    throw new CommandParsingException("Unknown argument '{0}'", name);
                }
            }

            if (arg == null && eq < 0)
            {
                // a boolean argument given by its name alone: "kml" means "kml=true"
                arg = commandInfo.Arguments.FirstOrDefault(
                    a => (a.ArgumentType == typeof(bool) || a.ArgumentType == typeof(bool?))
                        && (string.Equals(a.ArgumentName, token, StringComparison.OrdinalIgnoreCase)
                            || string.Equals(a.Alias, token, StringComparison.OrdinalIgnoreCase)));
                if (arg != null)
                {
                    valueText = "true";
                }
            }

            if (arg == null)
            {
                arg = commandInfo.Arguments.FirstOrDefault(a => a.IsDefault && !texts.ContainsKey(a));
                if (arg == null)
                {
                    var visible = commandInfo.Arguments.Where(a => !a.IsHidden).ToList();
                    if (visible.Count == 1 && !texts.ContainsKey(visible[0]))
                    {
                        arg = visible[0];
                    }
                }

                if (arg == null)
                {
                    throw new CommandParsingException("Argument name missing for value '{0}'", Unquote(token));
                }
            }

            if (texts.ContainsKey(arg))
            {
                throw new CommandParsingException("Argument '{0}' is specified more than once", arg.ArgumentName);
            }

            texts[arg] = Unquote(valueText);
        }

        private object ConvertValue(ICommandArgumentInfo arg, string text)
        {
            try
            {
                return this.typeParser.Parse(arg.ArgumentType, text);
            }
            catch (CommandParsingException)
            {
                throw;
            }
            catch (Exception ex)
            {
                if (ex is FormatException || ex is ArgumentException || ex is OverflowException || ex is NotSupportedException)
                {
                    throw new CommandParsingException(
                        string.Format(CultureInfo.InvariantCulture, "Invalid value '{0}' for argument '{1}': {2}", text, arg.ArgumentName, ex.Message),
                        ex);
                }

                throw;
            }
        }

        private static object ConvertFetchedValue(ICommandArgumentInfo arg, object value)
        {
            if (value == null || arg.ArgumentType.IsInstanceOfType(value))
            {
                return value;
            }

            Type target = Nullable.GetUnderlyingType(arg.ArgumentType) ?? arg.ArgumentType;
            return Convert.ChangeType(value, target, CultureInfo.InvariantCulture);
        }

        private static string Unquote(string text)
        {
            text = text.Trim();
            if (text.Length >= 2 && text[0] == '"' && text[text.Length - 1] == '"')
            {
                return text.Substring(1, text.Length - 2);
            }

            return text;
        }

        // Splits on whitespace outside double quotes.
        private static IEnumerable<string> Tokenize(string text)
        {
            var token = new StringBuilder();
            bool inQuotes = false;
            foreach (char c in text)
            {
                if (c == '"')
                {
                    inQuotes = !inQuotes;
                    token.Append(c);
                }
                else if (char.IsWhiteSpace(c) && !inQuotes)
                {
                    if (token.Length > 0)
                    {
                        yield return token.ToString();
                        token.Length = 0;
                    }
                }
                else
                {
                    token.Append(c);
                }
            }

            if (inQuotes)
            {
                throw new CommandParsingException("Missing closing quote in '{0}'", text);
            }

            if (token.Length > 0)
            {
                yield return token.ToString();
            }
        }
    }
}
