/*
 * Implements the apply-ruleset command, which pushes the rules of the currently active ruleset
 * onto map layers. It targets one user layer when an index is given, otherwise every layer the map
 * enumerates. The active ruleset is read from the registry each time a layer is handled, not when
 * the command is constructed.
 */
using System.Collections.Generic;
using Brejc.Common.Commands;
using Brejc.Common.Tasks;
using Karta;
using Karta.MapControlling;
using Maperitive.Services;

namespace Maperitive.Commands
{
    [UserCommand(Alias = ApplyRulesetCommand.CommandAlias, Description = "applies the active ruleset to the map", HelpLink = "ApplyRuleset")]
    public class ApplyRulesetCommand : UserCommandBase
    {
        public const string CommandAlias = "apply-ruleset";

        private readonly IMap map;
		private IRenderingRulesetsRegistry rulesetsRegistry;
		/// <summary>
		/// Null means no index was given, and then all layers receive the rules.
		/// </summary>
		private int? sourceIndex;

		public ApplyRulesetCommand(IMainMapContext mainMapContext, IRenderingRulesetsRegistry rulesetsRegistry)
        {
			this.map = mainMapContext.MainMap;
			this.rulesetsRegistry = rulesetsRegistry;
        }

        [UserCommandArgument(Name = "index", Description = "source index", Optional = true)]
        public int? SourceIndex
        {
            get
            {
                return this.sourceIndex;
            }
            set
            {
                this.sourceIndex = value;
            }
        }

        public override void Execute(ITaskExecutionContext context)
        {
            if (this.sourceIndex.HasValue)
            {
                try
                {
                    // GetUserLayerByIndex reports an unknown index with KeyNotFoundException,
                    // which the catch below turns into a user-facing command error.
                    IMapDataLayer layer = this.map.GetUserLayerByIndex(this.sourceIndex.Value);
                    this.ApplyRulesetToLayer(layer);
                }
                catch (KeyNotFoundException)
                {
                    throw new CommandExecutionException("There is no map source with an index {0}", this.sourceIndex);
                }
            }
            else
            {
                // The predicate accepts every layer, so nothing the map enumerates is skipped.
                foreach (IMapDataLayer layer in this.map.EnumerateLayers(x => true))
                {
                    this.ApplyRulesetToLayer(layer);
                }
            }
        }

		private void ApplyRulesetToLayer(IMapDataLayer layer)
		{
			layer.SetRules(this.rulesetsRegistry.ActiveRuleset.Rules);
		}
    }
}
