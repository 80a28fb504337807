// Stand-in for the missing Deska framework: how a single command is to be executed.
using System;

namespace Deska.Scripting
{
    [Flags]
    public enum CommandExecutionFlags
    {
        None = 0,
        Default = None,
        SkipSyntaxCheck = 1,
        SilentExecutionMode = 2,
        ForceSynchronousExecutionMode = 4,
        TestMode = 8,
        RecordErrors = 16,
    }
}
