/*
 * Packages the outcome of parsing a rendering ruleset as a document the GUI can show: its
 * location, its source text and the parsing events found.
 */
using System.Collections.Generic;
using Brejc.Common.Documents;
using Brejc.Common.Parsing;

namespace Maperitive.Gui.Models
{
    public class RenderingRulesetParsingReport : IDocument
    {
        private readonly string rulesetLocation;
        private readonly string rulesetText;
        private readonly IList<ParsingEvent> parsingErrors;

        public RenderingRulesetParsingReport(string rulesetLocation, string rulesetText, IList<ParsingEvent> parsingErrors)
        {
            this.rulesetLocation = rulesetLocation;
            this.rulesetText = rulesetText;
            this.parsingErrors = parsingErrors;
        }

        public string DocumentId
        {
            // Computed on each read, so reports for the same location share one id; a null
            // location yields just the "Ruleset_" prefix.
            get { return "Ruleset_" + this.RulesetLocation; }
        }

        public string RulesetLocation
        {
            get { return this.rulesetLocation; }
        }

        public string RulesetText
        {
            get { return this.rulesetText; }
        }

        public IList<ParsingEvent> ParsingErrors
        {
            get { return this.parsingErrors; }
        }
    }
}
