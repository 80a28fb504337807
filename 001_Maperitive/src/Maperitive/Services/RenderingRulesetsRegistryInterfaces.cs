// The registry of rendering rulesets (built-in and user-registered) and the summary list-rulesets shows.
using System.Collections.Generic;
using Karta.RenderingRules;

namespace Maperitive.Services
{
    public interface IRenderingRulesetsRegistry
    {
        /// <summary>
        /// GenerateReliefContoursTask reads ActiveRuleset.Rules when it adds its layer.
        /// </summary>
        RenderingRulesetRegistration ActiveRuleset { get; }

        int ActiveRulesetIndex { get; }

        int RulesetCount { get; }

        IList<RenderingRulesetRegistration> Rulesets { get; }

        bool IsRulesetRegistered(string rulesetLocation);

        void ChangeAlias(RenderingRulesetRegistration registration, string newAlias);

        string FindAlias(RenderingRulesetRegistration registration);

        RenderingRulesetRegistration FindRegistration(IRenderingRuleset ruleset);

        RenderingRulesetRegistration GetRulesetByAlias(string alias);

        RenderingRulesetRegistration GetRulesetByIndex(int index);

        RenderingRulesetRegistration GetRulesetByLocation(string location);

        bool HasRulesetWithAlias(string alias);

        IList<RenderingRulesetInfo> ListRulesets(bool excludeBuiltIn);

        RenderingRulesetRegistration RegisterRuleset(string location);

        RenderingRulesetRegistration RegisterRuleset(string location, string alias);

        void RegisterBuiltInRules(RenderingRulesetRegistration registration, string alias);

        void RemoveRuleset(RenderingRulesetRegistration registration);

        void SetActiveRulesetByLocation(string location);
    }

    /// <summary>
    /// A plain holder of a ruleset's location and optional alias, as returned by ListRulesets.
    /// </summary>
    public class RenderingRulesetInfo
    {
        public string Location { get; set; }

        public string Alias { get; set; }

        public bool HasAlias
        {
            // Null and the empty string both count as no alias. An alias made only of spaces still
            // counts as an alias.
            get { return !string.IsNullOrEmpty(this.Alias); }
        }
    }
}
