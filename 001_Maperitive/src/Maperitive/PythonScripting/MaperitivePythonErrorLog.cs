// The log of Python script failures that dump-python-log prints.
using System;
using System.Collections.Generic;
using Karta.Extensibility;

namespace Maperitive.PythonScripting
{
    public class MaperitivePythonErrorLog : IPythonScriptErrorLog
    {
        /// <summary>
        /// Entries are kept in the order they were added, each stamped with local time.
        /// </summary>
        private readonly List<PythonScriptErrorLogEntry> logEntries = new List<PythonScriptErrorLogEntry>();

        public IList<PythonScriptErrorLogEntry> LogEntries
        {
            // Returns the list itself, not a copy, so readers see entries added later.
            get { return this.logEntries; }
        }

        public void AddEntry(string errorMessage)
        {
            // Locking on the list keeps concurrent AddEntry calls from different threads from
            // interleaving.
            lock (this.logEntries)
            {
                this.logEntries.Add(new PythonScriptErrorLogEntry(DateTime.Now, errorMessage));
            }
        }
    }
}
