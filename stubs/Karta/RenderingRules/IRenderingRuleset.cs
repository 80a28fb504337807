// Stand-in for the missing Karta map engine: a rendering ruleset (features, map-wide properties, rules) and its evaluation.
using System;
using System.Collections.Generic;
using Brejc.OsmLibrary;

namespace Karta.RenderingRules
{
    [Flags]
    public enum FeatureType
    {
        None = 0,
        Point = 1,
        Line = 2,
        Area = 4,
    }

    public interface IRenderingRuleset
    {
        IList<FeatureDefinition> Features { get; }

        RenderingProperties Properties { get; }

        IList<RenderingRule> Rules { get; }

        void CopyFrom(IRenderingRuleset ruleset);

        /// <summary>
        /// Runs the rules for an OSM element: every feature it matches, every draw command the rules reach for it.
        /// A node is a point; an open way a line; a closed way a line or an area, as the matching feature says.
        /// </summary>
        IList<FeatureDrawing> Evaluate(Tag[] tags, FeatureType possibleTypes);
    }

    public class FeatureDefinition
    {
        public FeatureDefinition(string name, FeatureType types, TagSelector selector)
        {
            this.Name = name;
            this.Types = types;
            this.Selector = selector;
        }

        public string Name { get; private set; }

        public FeatureType Types { get; private set; }

        public TagSelector Selector { get; private set; }
    }

    /// <summary>
    /// What the rules say to draw for one element: draw type (fill, line, text, icon, shape) and the properties in effect.
    /// </summary>
    public class FeatureDrawing
    {
        public FeatureDrawing(string featureName, FeatureType featureType, string drawType, IDictionary<string, RenderingPropertyValue> properties)
        {
            this.FeatureName = featureName;
            this.FeatureType = featureType;
            this.DrawType = drawType;
            this.Properties = properties;
        }

        public string FeatureName { get; private set; }

        public FeatureType FeatureType { get; private set; }

        public string DrawType { get; private set; }

        public IDictionary<string, RenderingPropertyValue> Properties { get; private set; }

        public RenderingPropertyValue GetProperty(string name)
        {
            RenderingPropertyValue value;
            this.Properties.TryGetValue(name, out value);
            return value;
        }

        public bool IsVisibleAtZoom(double zoom)
        {
            RenderingPropertyValue minZoom = this.GetProperty("min-zoom");
            RenderingPropertyValue maxZoom = this.GetProperty("max-zoom");
            return (minZoom == null || zoom >= minZoom.GetNumber(zoom, 0))
                && (maxZoom == null || zoom <= maxZoom.GetNumber(zoom, 100));
        }
    }

    public class RenderingRuleset : IRenderingRuleset
    {
        private readonly List<FeatureDefinition> features = new List<FeatureDefinition>();
        private readonly RenderingProperties properties = new RenderingProperties();
        private readonly List<RenderingRule> rules = new List<RenderingRule>();

        public IList<FeatureDefinition> Features
        {
            get { return this.features; }
        }

        public RenderingProperties Properties
        {
            get { return this.properties; }
        }

        public IList<RenderingRule> Rules
        {
            get { return this.rules; }
        }

        /// <summary>
        /// Raised when the rules are replaced (the rules file was edited and reloaded).
        /// </summary>
        public event EventHandler Changed;

        public void CopyFrom(IRenderingRuleset ruleset)
        {
            lock (this)
            {
                this.features.Clear();
                this.features.AddRange(ruleset.Features);
                this.properties.CopyFrom(ruleset.Properties);
                this.rules.Clear();
                this.rules.AddRange(ruleset.Rules);
            }

            if (this.Changed != null)
            {
                this.Changed(this, EventArgs.Empty);
            }
        }

        public IList<FeatureDrawing> Evaluate(Tag[] tags, FeatureType possibleTypes)
        {
            List<FeatureDrawing> drawings = new List<FeatureDrawing>();
            lock (this)
            {
                foreach (FeatureDefinition feature in this.features)
                {
                    FeatureType type = PickType(feature.Types & possibleTypes);
                    if (type == FeatureType.None || !feature.Selector.Matches(tags, type))
                    {
                        continue;
                    }

                    foreach (RenderingRule rule in this.rules)
                    {
                        Dictionary<string, RenderingPropertyValue> current = new Dictionary<string, RenderingPropertyValue>(StringComparer.OrdinalIgnoreCase);
                        if (rule.Target.Matches(feature.Name, tags, type)
                            && !RuleStatement.ExecuteAll(rule.Statements, feature.Name, tags, type, current, drawings))
                        {
                            break;
                        }
                    }
                }
            }

            return drawings;
        }

        private static FeatureType PickType(FeatureType types)
        {
            if ((types & FeatureType.Area) != 0)
            {
                return FeatureType.Area;
            }

            if ((types & FeatureType.Line) != 0)
            {
                return FeatureType.Line;
            }

            return types & FeatureType.Point;
        }
    }

    public class RenderingRule
    {
        public RenderingRule(RuleCondition target)
        {
            this.Target = target;
            this.Statements = new List<RuleStatement>();
        }

        public RuleCondition Target { get; private set; }

        public IList<RuleStatement> Statements { get; private set; }
    }

    /// <summary>
    /// A rule target or an "if" condition: feature name patterns (with * wildcards, comma separated) or a tag selector.
    /// </summary>
    public class RuleCondition
    {
        private readonly string[] namePatterns;
        private readonly TagSelector selector;

        public RuleCondition(string[] namePatterns)
        {
            this.namePatterns = namePatterns;
        }

        public RuleCondition(TagSelector selector)
        {
            this.selector = selector;
        }

        public bool Matches(string featureName, Tag[] tags, FeatureType type)
        {
            if (this.selector != null)
            {
                return this.selector.Matches(tags, type);
            }

            foreach (string pattern in this.namePatterns)
            {
                if (TagSelector.WildcardMatch(pattern, featureName))
                {
                    return true;
                }
            }

            return false;
        }
    }

    public enum RuleStatementKind
    {
        Define,
        Draw,
        If,
        Stop,
    }

    public class RuleStatement
    {
        public RuleStatement(RuleStatementKind kind)
        {
            this.Kind = kind;
            this.Definitions = new Dictionary<string, RenderingPropertyValue>(StringComparer.OrdinalIgnoreCase);
            this.Branches = new List<KeyValuePair<RuleCondition, IList<RuleStatement>>>();
        }

        public RuleStatementKind Kind { get; private set; }

        public IDictionary<string, RenderingPropertyValue> Definitions { get; private set; }

        public string DrawType { get; set; }

        /// <summary>
        /// The if/elseif/else branches; the else branch has a null condition.
        /// </summary>
        public IList<KeyValuePair<RuleCondition, IList<RuleStatement>>> Branches { get; private set; }

        /// <summary>
        /// Runs the statements; returns false when a "stop" was reached.
        /// </summary>
        public static bool ExecuteAll(IList<RuleStatement> statements, string featureName, Tag[] tags, FeatureType type, IDictionary<string, RenderingPropertyValue> current, IList<FeatureDrawing> drawings)
        {
            foreach (RuleStatement statement in statements)
            {
                switch (statement.Kind)
                {
                    case RuleStatementKind.Define:
                        foreach (var pair in statement.Definitions)
                        {
                            current[pair.Key] = pair.Value;
                        }

                        break;
                    case RuleStatementKind.Draw:
                        drawings.Add(new FeatureDrawing(featureName, type, statement.DrawType, new Dictionary<string, RenderingPropertyValue>(current, StringComparer.OrdinalIgnoreCase)));
                        break;
                    case RuleStatementKind.Stop:
                        return false;
                    case RuleStatementKind.If:
                        foreach (var branch in statement.Branches)
                        {
                            if (branch.Key == null || branch.Key.Matches(featureName, tags, type))
                            {
                                if (!ExecuteAll(branch.Value, featureName, tags, type, current, drawings))
                                {
                                    return false;
                                }

                                break;
                            }
                        }

                        break;
                }
            }

            return true;
        }
    }
}
