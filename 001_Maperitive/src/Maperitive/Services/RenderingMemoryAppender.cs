// A log4net memory appender (named "Memory" in the log configuration) whose recent log the error report includes.
using System.IO;
using log4net.Appender;
using log4net.Core;

namespace Maperitive.Services
{
    public class RenderingMemoryAppender : MemoryAppender
    {
        /// <summary>
        /// Writes every buffered event into one string, in the order the events were appended. With
        /// a Layout set, the Layout formats each event; without one, each event becomes a line of
        /// time stamp, level and rendered message.
        /// </summary>
        public string LogToString
        {
            get
            {
                // The invariant culture makes the fallback line's time stamps come out the same on
                // any machine locale.
                using (StringWriter writer = new StringWriter(System.Globalization.CultureInfo.InvariantCulture))
                {
                    foreach (LoggingEvent loggingEvent in this.GetEvents())
                    {
                        if (this.Layout != null)
                        {
                            this.Layout.Format(writer, loggingEvent);
                        }
                        else
                        {
                            writer.WriteLine("{0} {1} {2}", loggingEvent.TimeStamp, loggingEvent.Level, loggingEvent.RenderedMessage);
                        }
                    }

                    return writer.ToString();
                }
            }
        }
    }
}
