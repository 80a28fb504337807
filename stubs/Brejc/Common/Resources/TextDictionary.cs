// Stand-in for the missing Brejc.Common library: texts of the user interface, looked up by key.
using System.Collections.Generic;

namespace Brejc.Common.Resources
{
    public interface ITextDictionary
    {
        string GetText(string key);
    }

    public class SimpleTextDictionary : ITextDictionary
    {
        private readonly Dictionary<string, string> texts = new Dictionary<string, string>();

        public void Add(string key, string text)
        {
            this.texts[key] = text;
        }

        /// <summary>Returns the key itself when there is no text for it.</summary>
        public string GetText(string key)
        {
            string text;
            return this.texts.TryGetValue(key, out text) ? text : key;
        }
    }
}
