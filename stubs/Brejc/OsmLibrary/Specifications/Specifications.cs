// Stand-in for the missing Brejc.OsmLibrary library: tag specifications (key, key=value, key!=value, AND, OR, NOT).
using System;
using Brejc.Geometry;

namespace Brejc.OsmLibrary.Specifications
{
    public interface ISpatialSpecification
    {
        bool IsSatisfiedBy(ITaggedFeature feature);
    }

    /// <summary>
    /// Named functions the query language may call; the plain language has none built in.
    /// </summary>
    public class SpatialFunctionsRegistry
    {
    }

    public interface ISpatialConditionEvaluationContext
    {
        SpatialFunctionsRegistry FunctionsRegistry { get; }
    }

    public class SpatialConditionEvaluationContext : ISpatialConditionEvaluationContext
    {
        private readonly SpatialFunctionsRegistry functionsRegistry = new SpatialFunctionsRegistry();

        public SpatialFunctionsRegistry FunctionsRegistry
        {
            get { return this.functionsRegistry; }
        }
    }

    /// <summary>
    /// "key" (the tag exists), "key=value" (value "*" matches any value) or "key!=value".
    /// </summary>
    public class TagSpecification : ISpatialSpecification
    {
        private readonly string key;
        private readonly string value;
        private readonly bool negated;

        public TagSpecification(string key, string value, bool negated)
        {
            this.key = key;
            this.value = value;
            this.negated = negated;
        }

        public bool IsSatisfiedBy(ITaggedFeature feature)
        {
            bool hasKey = false;
            bool matches = false;
            if (feature.Tags != null)
            {
                foreach (Tag tag in feature.Tags)
                {
                    if (tag.Key == this.key)
                    {
                        hasKey = true;
                        matches = this.value == null || this.value == "*" || tag.Value == this.value;
                    }
                }
            }

            return this.negated ? !matches : hasKey && matches;
        }
    }

    public class AndSpecification : ISpatialSpecification
    {
        private readonly ISpatialSpecification left;
        private readonly ISpatialSpecification right;

        public AndSpecification(ISpatialSpecification left, ISpatialSpecification right)
        {
            this.left = left;
            this.right = right;
        }

        public bool IsSatisfiedBy(ITaggedFeature feature)
        {
            return this.left.IsSatisfiedBy(feature) && this.right.IsSatisfiedBy(feature);
        }
    }

    public class OrSpecification : ISpatialSpecification
    {
        private readonly ISpatialSpecification left;
        private readonly ISpatialSpecification right;

        public OrSpecification(ISpatialSpecification left, ISpatialSpecification right)
        {
            this.left = left;
            this.right = right;
        }

        public bool IsSatisfiedBy(ITaggedFeature feature)
        {
            return this.left.IsSatisfiedBy(feature) || this.right.IsSatisfiedBy(feature);
        }
    }

    public class NotSpecification : ISpatialSpecification
    {
        private readonly ISpatialSpecification inner;

        public NotSpecification(ISpatialSpecification inner)
        {
            this.inner = inner;
        }

        public bool IsSatisfiedBy(ITaggedFeature feature)
        {
            return !this.inner.IsSatisfiedBy(feature);
        }
    }
}
