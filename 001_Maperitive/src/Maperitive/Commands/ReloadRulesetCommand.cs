/*
 * Reloads the rendering rules of the active ruleset from its file. Execute only runs the task.
 * ExecuteTask resolves the active ruleset's location against the shell's current directory. It
 * then passes that path, the ruleset's current rules object, the rules loader, the views manager
 * and the sync context to the static ReloadRules routine of RenderingRulesFileUpdateWatcher.
 */
using Brejc.Common;
using Brejc.Common.Commands;
using Brejc.Common.Tasks;
using Karta;
using Maperitive.Services;
using Maperitive.Services.Watchers;
using Deska.Mvp;
using Deska.Infrastructure;
using Karta.Commands;

namespace Maperitive.Commands
{
    [UserCommand(Alias = CommandAlias, Description = "reloads the active ruleset")]
    public class ReloadRulesetCommand : CommandTaskBase
    {
        public const string CommandAlias = "reload-ruleset";

        private readonly CommandShellContext commandShellContext;
        private readonly IRenderingRulesetsRegistry rulesetsRegistry;
        private readonly IRenderingRulesLoader renderingRulesLoader;
        private readonly IViewsManager viewsManager;
        private readonly ISyncContext syncContext;

        public ReloadRulesetCommand(
            CommandShellContext commandShellContext,
            IRenderingRulesetsRegistry rulesetsRegistry,
            IRenderingRulesLoader renderingRulesLoader,
            IViewsManager viewsManager,
            ISyncContext syncContext)
        {
            this.commandShellContext = commandShellContext;
            this.rulesetsRegistry = rulesetsRegistry;
            this.renderingRulesLoader = renderingRulesLoader;
            this.viewsManager = viewsManager;
            this.syncContext = syncContext;
        }

        public override string Title
        {
            get { return "Reloading Map Source"; }
        }

        public override bool RequiresUserInput()
        {
            return false;
        }

        public override void Execute(ITaskExecutionContext context)
        {
            ExecuteTaskInlineOrOutline(context);
        }

        public override void ExecuteTask(ITaskExecutionContext context)
        {
            // The location is resolved first, so a ruleset stored with a path relative to the
            // current directory still loads. The existing Rules object is passed in together with
            // the views manager and sync context that ReloadRules receives.
            RenderingRulesFileUpdateWatcher.ReloadRules(
                this.commandShellContext.ConvertToFullPath(this.rulesetsRegistry.ActiveRuleset.Location),
                this.rulesetsRegistry.ActiveRuleset.Rules, this.renderingRulesLoader, this.viewsManager, this.syncContext);
        }
    }
}
