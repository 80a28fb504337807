// Stand-in for the missing Karta map engine: the Python scripting engine, its error log and output.
using System;
using System.Collections.Generic;
using Brejc.Common.Tasks;

namespace Karta.Extensibility
{
    public interface IPythonScriptEngine
    {
        IPythonScriptErrorLog Log { get; }

        void Reload();

        void SetExecutionContext(ITaskExecutionContext context);
    }

    public interface IPythonScriptErrorLog
    {
        IList<PythonScriptErrorLogEntry> LogEntries { get; }

        void AddEntry(string errorMessage);
    }

    public class PythonScriptErrorLogEntry
    {
        public PythonScriptErrorLogEntry(DateTime time, string errorMessage)
        {
            this.Time = time;
            this.ErrorMessage = errorMessage;
        }

        public DateTime Time { get; private set; }

        public string ErrorMessage { get; private set; }
    }

    public interface IPythonOutput
    {
    }
}
