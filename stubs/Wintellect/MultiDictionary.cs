// Stand-in for the missing Wintellect.PowerCollections library: a dictionary that keeps several values per key.
using System.Collections.Generic;

namespace Wintellect.PowerCollections
{
    public class MultiDictionary<TKey, TValue>
    {
        private readonly bool allowDuplicateValues;
        private readonly Dictionary<TKey, List<TValue>> values = new Dictionary<TKey, List<TValue>>();

        public MultiDictionary(bool allowDuplicateValues)
        {
            this.allowDuplicateValues = allowDuplicateValues;
        }

        public ICollection<TValue> this[TKey key]
        {
            get
            {
                List<TValue> list;
                // An absent key gives a detached new list here, whereas PowerCollections returns a
                // live view of that key's values.
                return this.values.TryGetValue(key, out list) ? list : new List<TValue>();
            }
        }

        public void Add(TKey key, TValue value)
        {
            List<TValue> list;
            if (!this.values.TryGetValue(key, out list))
            {
                list = new List<TValue>();
                this.values.Add(key, list);
            }

            if (this.allowDuplicateValues || !list.Contains(value))
            {
                list.Add(value);
            }
        }
    }
}
