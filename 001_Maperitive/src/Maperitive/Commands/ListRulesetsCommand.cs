/*
 * Prints every registered ruleset as a numbered line, starting at 1, with its location and, if it
 * has one, its alias in parentheses. The ruleset whose zero-based position equals the registry's
 * active index is marked as active.
 */
using System.Globalization;
using System.Text;
using Brejc.Common.Commands;
using Brejc.Common.Tasks;
using Maperitive.Services;

namespace Maperitive.Commands
{
    /// <summary>
    /// Command for displaying list of rulesets.
    /// </summary>
    [UserCommand(Alias = CommandAlias, Description = "displays a list of all registered rulesets")]
    public class ListRulesetsCommand : UserCommandBase
    {
        /// <summary>
        /// Command alias.
        /// </summary>
        public const string CommandAlias = "list-rulesets";

        private readonly IRenderingRulesetsRegistry rulesetsRegistry;
        
        /// <summary>
        /// Initializes a new instance of the <see cref="ListRulesetsCommand"/> class.
        /// </summary>
        /// <param name="rulesetsRegistry">The rulesets registry.</param>
        public ListRulesetsCommand(IRenderingRulesetsRegistry rulesetsRegistry)
        {
            this.rulesetsRegistry = rulesetsRegistry;
        }

        /// <inheritdoc />
        public override void Execute(ITaskExecutionContext context)
        {
            int position = 1;
            // The active mark is only correct if this enumeration returns rulesets in the same
            // order as the indices that ActiveRulesetIndex refers to.
            foreach (RenderingRulesetInfo ruleset in this.rulesetsRegistry.ListRulesets(false))
            {
                // The displayed position is 1-based and the active index is zero-based, so with
                // ActiveRulesetIndex 1 the line numbered 2 is marked. This check must run before
                // position++ below.
                bool isActive = (position - 1 == this.rulesetsRegistry.ActiveRulesetIndex);
                StringBuilder line = new StringBuilder();
                // The post-increment prints the current number and then advances it for the next
                // ruleset.
                line.AppendFormat(CultureInfo.InvariantCulture, "{0}: {1}", position++, ruleset.Location);
                if (ruleset.HasAlias)
                {
                    line.AppendFormat(" ({0})", ruleset.Alias);
                }
                if (isActive)
                {
                    line.Append(" - ACTIVE");
                }
                context.Write(line.ToString());
            }
        }
    }
}
