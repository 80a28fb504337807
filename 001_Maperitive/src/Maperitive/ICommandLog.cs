/*
 * Log sink writing a message at an indent depth and a verbosity level.
 */
using Brejc.Common.Tasks;

namespace Maperitive
{
    public interface ICommandLog
    {
        void Write(int indent, TaskReportVerbosityLevel level, string message);
    }
}
