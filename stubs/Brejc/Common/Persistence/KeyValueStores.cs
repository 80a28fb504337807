// Stand-in for the missing Brejc.Common library: key-value stores for the user settings (in a file or in memory).
using System.Collections.Generic;
using System.IO;
using System.Text;
using Brejc.Common.FileSystem;

namespace Brejc.Common.Persistence
{
    public interface IStoreWithLifecycle
    {
        void OpenStore();

        /// <summary>Saves the store (where it is saved anywhere) and closes it.</summary>
        void CloseStore();
    }

    public interface IKeyValueStore : IStoreWithLifecycle
    {
        bool Has(string key);

        string Get(string key);

        void Set(string key, string value);

        void Remove(string key);
    }

    public class MemoryKeyValueStore : IKeyValueStore
    {
        private readonly Dictionary<string, string> values = new Dictionary<string, string>();

        protected IDictionary<string, string> Values
        {
            get { return this.values; }
        }

        public bool Has(string key)
        {
            lock (this.values)
            {
                return this.values.ContainsKey(key);
            }
        }

        public string Get(string key)
        {
            lock (this.values)
            {
                return this.values[key];
            }
        }

        public void Set(string key, string value)
        {
            lock (this.values)
            {
                this.values[key] = value;
            }
        }

        public void Remove(string key)
        {
            lock (this.values)
            {
                this.values.Remove(key);
            }
        }

        public virtual void OpenStore()
        {
        }

        public virtual void CloseStore()
        {
        }
    }

    /// <summary>
    /// Keeps the values in memory; OpenStore reads them from the file, CloseStore writes them back.
    /// One line per key: the key, a tab and the value, with backslash escapes for tabs, line breaks and backslashes.
    /// </summary>
    public class FileKeyValueStore : MemoryKeyValueStore
    {
        private readonly string storeFileName;
        private readonly IFileSystem fileSystem;

        public FileKeyValueStore(string storeFileName, IFileSystem fileSystem)
        {
            this.storeFileName = storeFileName;
            this.fileSystem = fileSystem;
        }

        public void DeleteStoreFile()
        {
            if (this.fileSystem.DoesFileExist(this.storeFileName))
            {
                File.Delete(this.storeFileName);
            }
        }

        public override void OpenStore()
        {
            lock (this.Values)
            {
                this.Values.Clear();
                if (!this.fileSystem.DoesFileExist(this.storeFileName))
                {
                    return;
                }

                foreach (string line in this.fileSystem.ReadFileAsStringLines(this.storeFileName))
                {
                    int tab = line.IndexOf('\t');
                    if (tab > 0)
                    {
                        this.Values[Unescape(line.Substring(0, tab))] = Unescape(line.Substring(tab + 1));
                    }
                }
            }
        }

        public override void CloseStore()
        {
            var contents = new StringBuilder();
            lock (this.Values)
            {
                foreach (KeyValuePair<string, string> pair in this.Values)
                {
                    contents.Append(Escape(pair.Key)).Append('\t').Append(Escape(pair.Value)).Append('\n');
                }
            }

            this.fileSystem.EnsureDirectoryExists(Path.GetDirectoryName(Path.GetFullPath(this.storeFileName)));
            this.fileSystem.WriteFile(this.storeFileName, contents.ToString(), new UTF8Encoding(false));
        }

        private static string Escape(string text)
        {
            return (text ?? string.Empty).Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\r", "\\r").Replace("\n", "\\n");
        }

        private static string Unescape(string text)
        {
            var sb = new StringBuilder(text.Length);
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                if (c == '\\' && i + 1 < text.Length)
                {
                    i++;
                    switch (text[i])
                    {
                        case 't':
                            c = '\t';
                            break;
                        case 'r':
                            c = '\r';
                            break;
                        case 'n':
                            c = '\n';
                            break;
                        default:
                            c = text[i];
                            break;
                    }
                }

                sb.Append(c);
            }

            return sb.ToString();
        }
    }
}
