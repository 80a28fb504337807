// A failure of a Python script run by run-python: a syntax error, an interruption or an exception raised by the script.
using System;
using Microsoft.Scripting;
using Microsoft.Scripting.Hosting;

namespace Maperitive.PythonScripting
{
    [Serializable]
    public class PythonScriptException : Exception
    {
        public PythonScriptException(string message, Exception innerException, ExceptionOperations exceptionOperations, bool hasScriptBeenInterrupted)
            : base(message, innerException)
        {
            this.ExceptionOperations = exceptionOperations;
            this.HasScriptBeenInterrupted = hasScriptBeenInterrupted;
        }

        public bool IsSyntaxError
        {
            get { return this.InnerException is SyntaxErrorException; }
        }

        public bool HasScriptBeenInterrupted { get; private set; }

        [NonSerialized]
        private ExceptionOperations exceptionOperations;

        public ExceptionOperations ExceptionOperations
        {
            get { return this.exceptionOperations; }
            private set { this.exceptionOperations = value; }
        }
    }
}
