// Stand-in for the missing Deska framework: scripts (a sequence of command lines) read from a file or a string.
using System.Collections.Generic;
using System.IO;
using Brejc.Common.FileSystem;

namespace Deska.Scripting
{
    public interface IScript
    {
        IEnumerable<string> EnumerateLines();
    }

    public class FileScript : IScript
    {
        private readonly string scriptFileName;
        private readonly IFileSystem fileSystem;

        public FileScript(string scriptFileName, IFileSystem fileSystem)
        {
            this.scriptFileName = scriptFileName;
            this.fileSystem = fileSystem;
        }

        public string ScriptFileName
        {
            get { return this.scriptFileName; }
        }

        public IEnumerable<string> EnumerateLines()
        {
            using (Stream stream = this.fileSystem.OpenFileToRead(this.scriptFileName))
            using (StreamReader reader = new StreamReader(stream))
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    yield return line;
                }
            }
        }
    }

    public class StringScript : IScript
    {
        private readonly string text;

        public StringScript(string text)
        {
            this.text = text;
        }

        public IEnumerable<string> EnumerateLines()
        {
            using (StringReader reader = new StringReader(this.text))
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    yield return line;
                }
            }
        }
    }
}
