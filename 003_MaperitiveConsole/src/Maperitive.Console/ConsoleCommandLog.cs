/*
 * Writes command output to the console, choosing the color and the stream from the verbosity
 * level. Multi-line messages are split and indented line by line. Each line is also copied,
 * without its indent, to the "CommanderLog" log4net logger at debug level. The console foreground
 * color stays changed after the call.
 */
using System;
using System.Diagnostics.CodeAnalysis;

using Brejc.Common.Tasks;

using log4net;

namespace Maperitive.Console
{
    public class ConsoleCommandLog : ICommandLog
    {
        private static readonly ILog commanderLog = LogManager.GetLogger("CommanderLog");

        #region ICommandLog Members

        [SuppressMessage("Microsoft.Usage", "CA2233:OperationsShouldNotOverflow", MessageId = "indent*3")]
        public void Write(int indent, TaskReportVerbosityLevel level, string message)
        {
            // Any level not listed in the switch keeps this white default and goes to standard
            // output.
            var color = ConsoleColor.White;
            bool isError = false;
            switch (level)
            {
                case TaskReportVerbosityLevel.Silent:
                    color = ConsoleColor.Gray;
                    break;
                case TaskReportVerbosityLevel.Minimal:
                    color = ConsoleColor.White;
                    break;
                case TaskReportVerbosityLevel.Verbose:
                    color = ConsoleColor.Green;
                    break;
                case TaskReportVerbosityLevel.Error:
                    color = ConsoleColor.Red;
                    isError = true;
                    break;
            }
            System.Console.ForegroundColor = color;
            // The message is split only on Environment.NewLine, so each resulting line gets its
            // own indent and its own log entry.
            foreach (var messageLine in message.Split(new[] { Environment.NewLine }, StringSplitOptions.None))
            {
                // Each indent level adds three spaces: indent 2 gives six leading spaces.
                var indentedMessageLine = new string(' ', indent * 3) + messageLine;
                if (isError)
                {
                    System.Console.Error.WriteLine(indentedMessageLine);
                }
                else
                {
                    System.Console.Out.WriteLine(indentedMessageLine);
                }
                // The log receives the bare line, so log entries carry no indentation.
                commanderLog.Debug(messageLine);
            }
        }

        #endregion
    }
}
