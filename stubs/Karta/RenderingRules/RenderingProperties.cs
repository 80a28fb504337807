// Stand-in for the missing Karta map engine: map-wide rendering property values (the ruleset's "properties" section).
using System;
using System.Collections.Generic;

namespace Karta.RenderingRules
{
    public class RenderingProperties
    {
        private readonly Dictionary<string, object> values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        public void Set(string name, object value)
        {
            this.values[name] = value;
        }

        public object Get(string name)
        {
            object value;
            this.values.TryGetValue(name, out value);
            return value;
        }

        public void CopyFrom(RenderingProperties other)
        {
            this.values.Clear();
            foreach (var pair in other.values)
            {
                this.values.Add(pair.Key, pair.Value);
            }
        }
    }
}
