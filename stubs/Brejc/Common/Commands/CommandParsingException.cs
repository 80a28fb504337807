// Stand-in for the missing Brejc.Common library: thrown for command text or arguments that cannot be parsed.
using System;
using System.Globalization;

namespace Brejc.Common.Commands
{
    public class CommandParsingException : Exception
    {
        public CommandParsingException(string message)
            : base(message)
        {
        }

        public CommandParsingException(string messageFormat, params object[] args)
            : base(string.Format(CultureInfo.InvariantCulture, messageFormat, args))
        {
        }

        public CommandParsingException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
