// Stand-in for the missing Brejc.Cartography library: a bag of named painting style values (colours, widths, fonts).
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Brejc.Cartography
{
    public class PaintStyling
    {
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();
        private bool dirty;

        public bool HasDirtyProperties
        {
            get { return this.dirty; }
        }

        public T Get<T>(string name, T defaultValue)
        {
            object value;
            if (!this.values.TryGetValue(name, out value) || value == null)
                return defaultValue;
            if (value is T)
                return (T)value;
            return (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
        }

        public void Set<T>(string name, T value)
        {
            this.values[name] = value;
            this.dirty = true;
        }

        public PaintStyling CloneStyle()
        {
            PaintStyling clone = new PaintStyling();
            foreach (KeyValuePair<string, object> pair in this.values)
                clone.values.Add(pair.Key, pair.Value);
            clone.dirty = this.dirty;
            return clone;
        }
    }
}
