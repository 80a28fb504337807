// Stand-in for the missing Brejc.Common library: parsing reports (errors and warnings with text positions) and results.
using System.Collections.Generic;
using System.Globalization;

namespace Brejc.Common.Parsing
{
    public class TextPosition
    {
        public TextPosition(int line, int column)
        {
            this.Line = line;
            this.Column = column;
        }

        public int Line { get; private set; }

        public int Column { get; private set; }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "line {0}, column {1}", this.Line, this.Column);
        }
    }

    public class ParsingEvent
    {
        public ParsingEvent(TextPosition textPosition, string message)
        {
            this.TextPosition = textPosition;
            this.Message = message;
        }

        /// <summary>Where the event happened; null when not known.</summary>
        public TextPosition TextPosition { get; private set; }

        public string Message { get; private set; }

        public override string ToString()
        {
            return this.TextPosition == null
                ? this.Message
                : string.Format(CultureInfo.InvariantCulture, "{0}: {1}", this.TextPosition, this.Message);
        }
    }

    public class ParsingError : ParsingEvent
    {
        public ParsingError(TextPosition textPosition, string message)
            : base(textPosition, message)
        {
        }
    }

    public class ParsingContext
    {
        private readonly List<ParsingError> errors = new List<ParsingError>();

        public IList<ParsingError> Errors
        {
            get { return this.errors; }
        }

        public bool HasAnyErrorsOrWarnings
        {
            get { return this.errors.Count > 0; }
        }

        public void AddError(TextPosition textPosition, string message)
        {
            this.errors.Add(new ParsingError(textPosition, message));
        }
    }

    public interface IParser<T>
    {
        T Value { get; }

        bool Parse(string text, ParsingContext context);
    }

    public class ParsingResult<T>
    {
        public ParsingResult(T parsedObject, string parsedText, IList<ParsingEvent> events)
        {
            this.ParsedObject = parsedObject;
            this.ParsedText = parsedText;
            this.Events = events ?? new List<ParsingEvent>();
        }

        public T ParsedObject { get; private set; }

        public string ParsedText { get; set; }

        public IList<ParsingEvent> Events { get; private set; }

        public bool HasAnyErrorsOrWarnings
        {
            get { return this.Events.Count > 0; }
        }
    }
}
