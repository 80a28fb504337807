/*
 * Loads a rules file by name and returns the parsing result for its ruleset.
 */
using Brejc.Common.Parsing;
using Karta.RenderingRules;

namespace Maperitive
{
    public interface IRenderingRulesLoader
    {
        ParsingResult<IRenderingRuleset> LoadAndParseRules(string fileName);
    }
}
