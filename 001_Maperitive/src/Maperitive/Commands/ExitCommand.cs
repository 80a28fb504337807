/*
 * Closes the application by handing the request to the main view; the command itself holds no
 * state beyond that view.
 */
using Brejc.Common.Commands;
using Brejc.Common.Tasks;
using Deska.Mvp;
using Maperitive.Gui.Views;

namespace Maperitive.Commands
{
    [UserCommand(Alias = CommandAlias, Description = "closes the Maperitive application")]
    public class ExitCommand : UserCommandBase
    {
        public const string CommandAlias = "exit";
        private readonly IMaperitiveMainView mainView;

        public ExitCommand(IMaperitiveMainView mainView)
        {
            this.mainView = mainView;
        }

        public override void Execute(ITaskExecutionContext context)
        {
            this.mainView.ExitApplication();
        }
    }
}
