// Stand-in for the missing Brejc.Common library: path helpers (relative paths, Unix separators, I/O error codes).
using System;
using System.IO;

namespace Brejc.Common.FileSystem
{
    public class PathBuilder
    {
        private readonly string path;

        public PathBuilder(string path)
        {
            this.path = path;
        }

        /// <summary>The path of <paramref name="fullPath"/> relative to this path (which is a folder).</summary>
        public PathBuilder DebasePath(string fullPath, bool ignoreCase)
        {
            string basePath = Path.GetFullPath(this.path).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            string target = Path.GetFullPath(fullPath);
            StringComparison comparison = ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal;
            if (!target.StartsWith(basePath, comparison))
            {
                throw new ArgumentException("The path '" + fullPath + "' is not under '" + this.path + "'", "fullPath");
            }

            return new PathBuilder(target.Substring(basePath.Length));
        }

        public string ToUnixPath()
        {
            return this.path.Replace('\\', '/');
        }

        public override string ToString()
        {
            return this.path;
        }
    }

    public static class IOExceptionExtensions
    {
        /// <summary>The error code of the exception (the low word of its HRESULT; 32 is a sharing violation).</summary>
        public static int GetIOErrorCode(this IOException exception)
        {
            return exception.HResult & 0xFFFF;
        }
    }
}
