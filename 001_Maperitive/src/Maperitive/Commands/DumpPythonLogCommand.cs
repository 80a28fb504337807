/*
 * Writes the Python scripting engine's error log to the command output. Execute reads the engine's
 * current log entries and writes either a single "log is empty" message or one line per entry.
 * Each line is the entry's time followed by its error message, in list order.
 */
using System.Collections.Generic;
using Brejc.Common.Commands;
using Brejc.Common.Tasks;
using Karta.Extensibility;
namespace Maperitive.Commands
{
    /// <summary>
    /// Prints out the latest contents of the Python scripting log.
    /// </summary>
    [UserCommand(Alias = "dump-python-log", Description = "prints out the latest contents of the Python scripting error log to the command log", HelpLink = "DumpPythonLog")]
    public class DumpPythonLogCommand : UserCommandBase
    {
        private readonly IPythonScriptEngine scriptEngine;

        public DumpPythonLogCommand(IPythonScriptEngine scriptEngine)
        {
            this.scriptEngine = scriptEngine;
        }

        public override void Execute(ITaskExecutionContext context)
        {
            IList<PythonScriptErrorLogEntry> logEntries = scriptEngine.Log.LogEntries;
            // The early return makes the empty-log message the only output in that case.
            if (logEntries.Count == 0)
            {
                context.Write("Python scripting error log is empty.");
                return;
            }
            foreach (PythonScriptErrorLogEntry logEntry in logEntries)
            {
                context.Write("{0}: {1}", logEntry.Time, logEntry.ErrorMessage);
            }
        }
    }
}
