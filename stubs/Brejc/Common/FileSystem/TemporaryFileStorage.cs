// Stand-in for the missing Brejc.Common library: a folder for temporary files (in the system temp folder).
using System;
using System.Globalization;
using System.IO;

namespace Brejc.Common.FileSystem
{
    public interface ITemporaryFileStorage
    {
        string GetTemporaryFilePath(string fileName);

        /// <summary>A path for the file name with a time stamp put in its <c>{0}</c> (or before its extension).</summary>
        string GetTemporaryFilePathWithTimestamp(string fileNameFormat);

        string CreateTempDirectory(string directoryName);

        bool IsInTempStorage(string fileName);

        void DeleteOldStuff(TimeSpan maxAge);
    }

    public class TemporaryFileStorage : ITemporaryFileStorage
    {
        private readonly string rootDirectory = Path.Combine(Path.GetTempPath(), "Maperitive");

        public string GetTemporaryFilePath(string fileName)
        {
            Directory.CreateDirectory(this.rootDirectory);
            return Path.Combine(this.rootDirectory, fileName);
        }

        public string GetTemporaryFilePathWithTimestamp(string fileNameFormat)
        {
            string stamp = DateTime.Now.ToString("yyyyMMdd_HHmmss_fff", CultureInfo.InvariantCulture);
            string fileName = fileNameFormat.Contains("{0}")
                ? string.Format(CultureInfo.InvariantCulture, fileNameFormat, stamp)
                : Path.GetFileNameWithoutExtension(fileNameFormat) + "_" + stamp + Path.GetExtension(fileNameFormat);
            return this.GetTemporaryFilePath(fileName);
        }

        public string CreateTempDirectory(string directoryName)
        {
            string path = this.GetTemporaryFilePath(directoryName);
            Directory.CreateDirectory(path);
            return path;
        }

        public bool IsInTempStorage(string fileName)
        {
            string fullPath = Path.GetFullPath(fileName);
            return fullPath.StartsWith(Path.GetFullPath(this.rootDirectory) + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase);
        }

        public void DeleteOldStuff(TimeSpan maxAge)
        {
            if (!Directory.Exists(this.rootDirectory))
            {
                return;
            }

            DateTime limit = DateTime.Now - maxAge;
            foreach (string file in Directory.GetFiles(this.rootDirectory))
            {
                if (File.GetLastWriteTime(file) < limit)
                {
                    TryDelete(() => File.Delete(file));
                }
            }

            foreach (string dir in Directory.GetDirectories(this.rootDirectory))
            {
                if (Directory.GetLastWriteTime(dir) < limit)
                {
                    TryDelete(() => Directory.Delete(dir, true));
                }
            }
        }

        private static void TryDelete(Action delete)
        {
            try
            {
                delete();
            }
            catch (IOException)
            {
                // still in use: left for the next time
            }
            catch (UnauthorizedAccessException)
            {
            }
        }
    }
}
