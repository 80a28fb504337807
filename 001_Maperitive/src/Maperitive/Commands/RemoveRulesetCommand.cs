/*
 * Deregisters a rendering ruleset identified by exactly one of location, alias or 1-based index.
 * ValidateArgs enforces the one-of rule before any lookup; Execute then picks the lookup in the
 * order location, alias, index, refuses built-in rulesets and asks the registry to remove the
 * registration. A KeyNotFoundException from any of these steps becomes a command error carrying
 * its message.
 */
using System;
using System.Collections.Generic;
using Brejc.Common.Commands;
using Brejc.Common.Tasks;
using Maperitive.Services;

namespace Maperitive.Commands
{
    /// <summary>
    /// Removes a ruleset.
    /// </summary>
    [UserCommand(Alias = CommandAlias, Description = "removes (deregisters) a ruleset")]
    public class RemoveRulesetCommand : UserCommandBase
    {
        public const string CommandAlias = "remove-ruleset";

        private readonly IRenderingRulesetsRegistry rulesetsRegistry;

        /// <summary>
        /// Null when the index argument is not given, which is how ValidateArgs tells it apart from
        /// a given value.
        /// </summary>
        private int? index;
        private string alias;
        private string location;

        public RemoveRulesetCommand(IRenderingRulesetsRegistry rulesetsRegistry)
        {
            this.rulesetsRegistry = rulesetsRegistry;
        }

        [UserCommandArgument(Description = "ruleset location", Optional = true)]
        public string Location
        {
            get { return location; }
            set { location = value; }
        }

        [UserCommandArgument(Description = "ruleset alias", Optional = true)]
        public string Alias
        {
            get { return alias; }
            set { alias = value; }
        }

        [UserCommandArgument(Description = "ruleset index")]
        public int? Index
        {
            get { return index; }
            set { index = value; }
        }

        public override void Execute(ITaskExecutionContext context)
        {
            this.ValidateArgs();
            try
            {
                RenderingRulesetRegistration registration;
                // Empty strings count as not given, the same test ValidateArgs uses, so the branch
                // taken here is the one argument that passed validation.
                if (!string.IsNullOrEmpty(this.location))
                {
                    registration = this.FindRulesetByLocation();
                }
                else if (!string.IsNullOrEmpty(this.alias))
                {
                    registration = this.FindRulesetByAlias();
                }
                else
                {
                    registration = this.FindRulesetByIndex();
                }
                // Checked before removal so built-in registrations stay registered.
                if (registration.BuiltIn)
                {
                    throw new CommandExecutionException("Built-in rulesets cannot be removed");
                }
                this.rulesetsRegistry.RemoveRuleset(registration);
            }
            catch (KeyNotFoundException ex)
            {
                throw new CommandExecutionException(ex.Message);
            }
        }

        private void ValidateArgs()
        {
            // Counts the given arguments: location plus index gives 2 and fails, none gives 0 and
            // fails, so only a count of exactly 1 passes.
            int numNotNullArgs = 0;
            if (!string.IsNullOrEmpty(this.location))
            {
                numNotNullArgs++;
            }
            if (!string.IsNullOrEmpty(this.alias))
            {
                numNotNullArgs++;
            }
            if (this.index.HasValue)
            {
                numNotNullArgs++;
            }
            if (numNotNullArgs == 0)
            {
                throw new CommandParsingException("One of ruleset identification arguments needs to be specified");
            }
            if (numNotNullArgs > 1)
            {
                throw new CommandParsingException("Only one of ruleset identification arguments can be specified");
            }
        }

        private RenderingRulesetRegistration FindRulesetByIndex()
        {
            // Users count from 1: index 1 maps to registry position 0, while 0 becomes -1 and
            // anything above RulesetCount lands past the end, both rejected as out of range.
            int realIndex = this.index.Value - 1;
            if (realIndex >= this.rulesetsRegistry.RulesetCount || realIndex < 0)
            {
                throw new CommandExecutionException("Ruleset index is out of range");
            }
            return this.rulesetsRegistry.GetRulesetByIndex(realIndex);
        }

        private RenderingRulesetRegistration FindRulesetByAlias()
        {
            // An unknown alias is reported with its own message before the registry lookup runs.
            if (!this.rulesetsRegistry.HasRulesetWithAlias(this.alias))
            {
                throw new CommandExecutionException("Unknown ruleset alias");
            }
            return this.rulesetsRegistry.GetRulesetByAlias(this.alias);
        }

        private RenderingRulesetRegistration FindRulesetByLocation()
        {
            // No check is made here; whatever the registry does for an unknown location reaches
            // Execute, which converts only KeyNotFoundException.
            return this.rulesetsRegistry.GetRulesetByLocation(this.location);
        }
    }
}
