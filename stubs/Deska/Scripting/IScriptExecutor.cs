// Stand-in for the missing Deska framework: the service that runs commands and scripts (implemented by Maperitive).
using Brejc.Common.Commands;
using Brejc.Common.Tasks;

namespace Deska.Scripting
{
    public interface IScriptExecutor
    {
        void ExecuteCommand(IUserCommand command);

        bool ExecuteCommand(string commandText, CommandExecutionFlags flags = CommandExecutionFlags.Default);

        void ExecuteScript(IScript script);

        void ExecuteScript(IScript script, ITaskExecutionContext currentContext, bool inInteractiveMode);

        void TellCurrentRunningTaskToStop();
    }
}
