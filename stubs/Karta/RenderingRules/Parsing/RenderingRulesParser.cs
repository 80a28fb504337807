// Stand-in for the missing Karta map engine: the parser of the .mrules ruleset format (tab-indented features, properties and rules sections).
using System;
using System.Collections.Generic;
using System.Globalization;
using Brejc.Common.Parsing;

namespace Karta.RenderingRules.Parsing
{
    public class RenderingRulesParser
    {
        private readonly RenderingPropertiesRegistry propertiesRegistry;
        private string rulesFolder;
        private List<ParsingEvent> events;

        public RenderingRulesParser()
            : this(new RenderingPropertiesRegistry())
        {
        }

        public RenderingRulesParser(RenderingPropertiesRegistry propertiesRegistry)
        {
            this.propertiesRegistry = propertiesRegistry;
        }

        public void Initialize(string rulesFolder)
        {
            this.rulesFolder = rulesFolder;
        }

        public ParsingResult<IRenderingRuleset> Parse(string ruleText)
        {
            this.events = new List<ParsingEvent>();
            RenderingRuleset ruleset = new RenderingRuleset();
            List<RulesLine> lines = ReadLines(ruleText);
            int i = 0;
            while (i < lines.Count)
            {
                RulesLine line = lines[i];
                if (line.Indent != 0)
                {
                    this.Error(line, "Expected a section name (features, properties or rules)");
                    i++;
                    continue;
                }

                int end = FindBlockEnd(lines, i);
                switch (line.Text.ToLowerInvariant())
                {
                    case "features":
                        this.ParseFeatures(lines, i + 1, end, ruleset);
                        break;
                    case "properties":
                        this.ParseProperties(lines, i + 1, end, ruleset);
                        break;
                    case "rules":
                        this.ParseRules(lines, i + 1, end, ruleset);
                        break;
                    default:
                        this.Error(line, "Unknown section '" + line.Text + "'");
                        break;
                }

                i = end;
            }

            return new ParsingResult<IRenderingRuleset>(ruleset, ruleText, this.events);
        }

        private void ParseFeatures(List<RulesLine> lines, int start, int end, RenderingRuleset ruleset)
        {
            int i = start;
            while (i < end)
            {
                RulesLine groupLine = lines[i];
                int groupEnd = FindBlockEnd(lines, i);
                FeatureType types = FeatureType.None;
                foreach (string typeName in groupLine.Text.Split(','))
                {
                    FeatureType type = RenderingRulesSyntax.ParseFeatureType(typeName);
                    if (type == FeatureType.None)
                    {
                        this.Error(groupLine, "Unknown feature type '" + typeName.Trim() + "' (use points, lines or areas)");
                    }

                    types |= type;
                }

                for (int j = i + 1; j < groupEnd; j++)
                {
                    string name;
                    string value;
                    if (!this.SplitNameValue(lines[j], out name, out value))
                    {
                        continue;
                    }

                    TagSelector selector = this.ParseSelector(lines[j], value);
                    if (selector != null)
                    {
                        ruleset.Features.Add(new FeatureDefinition(name, types, selector));
                    }
                }

                i = groupEnd;
            }
        }

        private void ParseProperties(List<RulesLine> lines, int start, int end, RenderingRuleset ruleset)
        {
            for (int i = start; i < end; i++)
            {
                string name;
                string value;
                if (this.SplitNameValue(lines[i], out name, out value)
                    && (name.IndexOf('.') >= 0 || this.CheckProperty(lines[i], name, value)))
                {
                    ruleset.Properties.Set(name, new RenderingPropertyValue(value));
                }
            }
        }

        private void ParseRules(List<RulesLine> lines, int start, int end, RenderingRuleset ruleset)
        {
            int i = start;
            while (i < end)
            {
                RulesLine line = lines[i];
                int ruleEnd = FindBlockEnd(lines, i);
                string keyword;
                string value;
                SplitKeyword(line.Text, out keyword, out value);
                if (keyword != "target" || value.Length == 0)
                {
                    this.Error(line, "Expected 'target : <feature name>'");
                }
                else
                {
                    RenderingRule rule = new RenderingRule(this.ParseCondition(line, value));
                    this.ParseStatements(lines, i + 1, ruleEnd, rule.Statements);
                    ruleset.Rules.Add(rule);
                }

                i = ruleEnd;
            }
        }

        private void ParseStatements(List<RulesLine> lines, int start, int end, IList<RuleStatement> statements)
        {
            int i = start;
            RuleStatement lastIf = null;
            while (i < end)
            {
                RulesLine line = lines[i];
                int blockEnd = FindBlockEnd(lines, i);
                string keyword;
                string value;
                SplitKeyword(line.Text, out keyword, out value);
                switch (keyword)
                {
                    case "define":
                        RuleStatement define = new RuleStatement(RuleStatementKind.Define);
                        for (int j = i + 1; j < blockEnd; j++)
                        {
                            string name;
                            string propertyValue;
                            if (this.SplitNameValue(lines[j], out name, out propertyValue) && this.CheckProperty(lines[j], name, propertyValue))
                            {
                                define.Definitions[name] = new RenderingPropertyValue(propertyValue);
                            }
                        }

                        statements.Add(define);
                        lastIf = null;
                        break;
                    case "draw":
                        if (!RenderingRulesSyntax.IsDrawType(value))
                        {
                            this.Error(line, "Unknown draw type '" + value + "' (use fill, line, text, icon or shape)");
                        }

                        statements.Add(new RuleStatement(RuleStatementKind.Draw) { DrawType = value.ToLowerInvariant() });
                        lastIf = null;
                        break;
                    case "stop":
                        statements.Add(new RuleStatement(RuleStatementKind.Stop));
                        lastIf = null;
                        break;
                    case "if":
                    case "for":
                        lastIf = new RuleStatement(RuleStatementKind.If);
                        this.AddBranch(lines, i, blockEnd, lastIf, this.ParseCondition(line, value));
                        statements.Add(lastIf);
                        break;
                    case "elseif":
                    case "else":
                        if (lastIf == null)
                        {
                            this.Error(line, "'" + keyword + "' without a preceding 'if'");
                        }
                        else
                        {
                            this.AddBranch(lines, i, blockEnd, lastIf, keyword == "else" ? null : this.ParseCondition(line, value));
                            if (keyword == "else")
                            {
                                lastIf = null;
                            }
                        }

                        break;
                    default:
                        this.Error(line, "Unknown rule statement '" + line.Text + "'");
                        break;
                }

                i = blockEnd;
            }
        }

        private void AddBranch(List<RulesLine> lines, int line, int blockEnd, RuleStatement ifStatement, RuleCondition condition)
        {
            List<RuleStatement> branchStatements = new List<RuleStatement>();
            this.ParseStatements(lines, line + 1, blockEnd, branchStatements);
            ifStatement.Branches.Add(new KeyValuePair<RuleCondition, IList<RuleStatement>>(condition, branchStatements));
        }

        private RuleCondition ParseCondition(RulesLine line, string value)
        {
            if (RenderingRulesSyntax.LooksLikeSelector(value))
            {
                TagSelector selector = this.ParseSelector(line, value);
                return selector == null ? new RuleCondition(new string[0]) : new RuleCondition(selector);
            }

            List<string> patterns = new List<string>();
            foreach (string pattern in value.Split(','))
            {
                patterns.Add(pattern.Trim());
            }

            return new RuleCondition(patterns.ToArray());
        }

        private TagSelector ParseSelector(RulesLine line, string text)
        {
            try
            {
                return TagSelector.Parse(text);
            }
            catch (FormatException ex)
            {
                this.Error(line, ex.Message);
                return null;
            }
        }

        private bool CheckProperty(RulesLine line, string name, string value)
        {
            if (!this.propertiesRegistry.IsKnownProperty(name))
            {
                this.Error(line, "Unknown property '" + name + "'");
                return false;
            }

            string message = this.propertiesRegistry.ValidateValue(name, new RenderingPropertyValue(value));
            if (message != null)
            {
                this.Error(line, message);
                return false;
            }

            return true;
        }

        private bool SplitNameValue(RulesLine line, out string name, out string value)
        {
            int colon = line.Text.IndexOf(':');
            if (colon <= 0)
            {
                this.Error(line, "Expected 'name : value'");
                name = null;
                value = null;
                return false;
            }

            name = line.Text.Substring(0, colon).Trim();
            value = line.Text.Substring(colon + 1).Trim();
            return true;
        }

        private void Error(RulesLine line, string message)
        {
            this.events.Add(new ParsingError(new TextPosition(line.Number, line.Indent + 1), message));
        }

        private static void SplitKeyword(string text, out string keyword, out string value)
        {
            int colon = text.IndexOf(':');
            keyword = (colon < 0 ? text : text.Substring(0, colon)).Trim().ToLowerInvariant();
            value = colon < 0 ? string.Empty : text.Substring(colon + 1).Trim();
        }

        private static int FindBlockEnd(List<RulesLine> lines, int start)
        {
            int end = start + 1;
            while (end < lines.Count && lines[end].Indent > lines[start].Indent)
            {
                end++;
            }

            return end;
        }

        private static List<RulesLine> ReadLines(string text)
        {
            List<RulesLine> lines = new List<RulesLine>();
            string[] rawLines = text.Replace("\r\n", "\n").Split('\n');
            for (int i = 0; i < rawLines.Length; i++)
            {
                string raw = StripComment(rawLines[i]);
                if (raw.Trim().Length == 0)
                {
                    continue;
                }

                int indent = 0;
                int spaces = 0;
                int pos = 0;
                while (pos < raw.Length && (raw[pos] == '\t' || raw[pos] == ' '))
                {
                    if (raw[pos] == '\t')
                    {
                        indent++;
                    }
                    else
                    {
                        spaces++;
                    }

                    pos++;
                }

                lines.Add(new RulesLine(i + 1, indent + (spaces / 4), raw.Trim()));
            }

            return lines;
        }

        private static string StripComment(string line)
        {
            int pos = 0;
            while ((pos = line.IndexOf("//", pos, StringComparison.Ordinal)) >= 0)
            {
                if (pos == 0 || char.IsWhiteSpace(line[pos - 1]))
                {
                    return line.Substring(0, pos);
                }

                pos += 2;
            }

            return line;
        }

        private class RulesLine
        {
            public RulesLine(int number, int indent, string text)
            {
                this.Number = number;
                this.Indent = indent;
                this.Text = text;
            }

            public int Number { get; private set; }

            public int Indent { get; private set; }

            public string Text { get; private set; }
        }
    }
}
