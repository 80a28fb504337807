/*
 * Reports an unhandled exception twice: first to the class's log4net logger at error level with
 * the exception attached, then as the full ex.ToString() text (type, message and stack trace) on
 * standard error.
 */
using System.Reflection;

using Karta.Infrastructure;

using log4net;

namespace Maperitive.Console
{
    public class ConsoleErrorReporter : IErrorReporter
    {
        private static readonly ILog log = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);

        #region IErrorReporter Members

        public void ReportError(System.Exception ex)
        {
            log.Error("Error", ex);
            System.Console.Error.WriteLine(ex.ToString());
        }

        #endregion
    }
}
