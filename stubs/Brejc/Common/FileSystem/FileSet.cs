// Stand-in for the missing Brejc.Common library: a list of files (with a base folder) that commands pass on.
using System;
using System.Collections.Generic;

namespace Brejc.Common.FileSystem
{
    public class FileSet
    {
        private readonly List<string> files = new List<string>();

        public string BaseDir { get; set; }

        public IList<string> Files
        {
            get { return this.files; }
        }

        public void ClearList()
        {
            this.files.Clear();
        }

        public void AddFile(string fileName)
        {
            this.files.Add(fileName);
        }

        public void SetFile(string fileName)
        {
            this.files.Clear();
            this.BaseDir = null;
            this.files.Add(fileName);
        }

        public void SetFiles(string baseDir, IEnumerable<string> fileNames)
        {
            this.files.Clear();
            this.BaseDir = baseDir;
            this.files.AddRange(fileNames);
        }

        public void SortFiles()
        {
            this.files.Sort(StringComparer.OrdinalIgnoreCase);
        }
    }
}
