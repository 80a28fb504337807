// The older command log call form (message type, level, text) that CommanderPresenter uses: written at indent 0.
using Brejc.Common.Tasks;

namespace Maperitive
{
    public enum CommandLogMessageType
    {
        Info,
        Error
    }

    public static class CommandLogExtensions
    {
        public static void Write(this ICommandLog commandLog, CommandLogMessageType messageType, TaskReportVerbosityLevel level, string message)
        {
            // Error always logs at Error level, whatever level is passed; Info keeps the given
            // level.
            commandLog.Write(0, messageType == CommandLogMessageType.Error ? TaskReportVerbosityLevel.Error : level, message);
        }
    }
}
