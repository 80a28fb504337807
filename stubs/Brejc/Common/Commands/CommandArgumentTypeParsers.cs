// Stand-in for the missing Brejc.Common library: converts argument text to the argument's type.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;

namespace Brejc.Common.Commands
{
    public interface ICommandArgumentTypeParser
    {
        object Parse(Type type, string text);
    }

    public interface ICommandArgumentTypeParsersRegistry
    {
        void RegisterTypeParser<T>(ICommandArgumentTypeParser parser);
    }

    /// <summary>
    /// Uses the registered parser for the type, otherwise converts plain types itself
    /// (string, numbers, bool, enums, types with a static Parse(string), nullable forms of these).
    /// </summary>
    public class CommandArgumentTypeParsersRegistry : ICommandArgumentTypeParsersRegistry, ICommandArgumentTypeParser
    {
        private readonly Dictionary<Type, ICommandArgumentTypeParser> parsers = new Dictionary<Type, ICommandArgumentTypeParser>();

        public void RegisterTypeParser<T>(ICommandArgumentTypeParser parser)
        {
            this.parsers[typeof(T)] = parser;
        }

        public object Parse(Type type, string text)
        {
            Type underlying = Nullable.GetUnderlyingType(type);
            if (underlying != null)
            {
                return string.IsNullOrEmpty(text) ? null : this.Parse(underlying, text);
            }

            ICommandArgumentTypeParser parser;
            if (this.parsers.TryGetValue(type, out parser))
            {
                return parser.Parse(type, text);
            }

            if (type == typeof(string) || type == typeof(object))
            {
                return text;
            }

            if (type == typeof(bool))
            {
                switch (text.Trim().ToLowerInvariant())
                {
                    case "":
                    case "true":
                    case "yes":
                    case "on":
                    case "1":
                        return true;
                    case "false":
                    case "no":
                    case "off":
                    case "0":
                        return false;
                }

                throw new FormatException("expected true or false");
            }

            if (type.IsEnum)
            {
                return Enum.Parse(type, text.Trim().Replace("-", string.Empty), true);
            }

            if (typeof(IConvertible).IsAssignableFrom(type))
            {
                return Convert.ChangeType(text.Trim(), type, CultureInfo.InvariantCulture);
            }

            MethodInfo parse = type.GetMethod("Parse", BindingFlags.Public | BindingFlags.Static, null, new[] { typeof(string) }, null);
            if (parse != null && type.IsAssignableFrom(parse.ReturnType))
            {
                try
                {
                    return parse.Invoke(null, new object[] { text.Trim() });
                }
                catch (TargetInvocationException ex)
                {
                    throw ex.InnerException;
                }
            }

            throw new NotSupportedException(string.Format(CultureInfo.InvariantCulture, "no parser for the type {0}", type.Name));
        }
    }
}
