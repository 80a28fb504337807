// Stand-in for the missing Brejc.Common library: file operations on the real disk.
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Brejc.Common.FileSystem
{
    public interface IFileSystem
    {
        bool DoesFileExist(string fileName);

        bool DoesDirectoryExist(string directoryName);

        void EnsureDirectoryExists(string directoryName);

        Stream OpenFileToRead(string fileName);

        Stream OpenFileToWrite(string fileName);

        string ReadFileAsString(string fileName);

        IEnumerable<string> ReadFileAsStringLines(string fileName);

        void SaveToFile(string fileName, string contents, Encoding encoding);

        void WriteFile(string fileName, string contents, Encoding encoding);

        void CopyFile(string sourceFileName, string destinationFileName);

        void MoveFile(string sourceFileName, string destinationFileName);

        IFileInformation GetFileInformation(string fileName);
    }

    public interface IFileInformation
    {
        long Length { get; }
    }

    public class DiskFileSystem : IFileSystem
    {
        public bool DoesFileExist(string fileName)
        {
            return File.Exists(fileName);
        }

        public bool DoesDirectoryExist(string directoryName)
        {
            return Directory.Exists(directoryName);
        }

        public void EnsureDirectoryExists(string directoryName)
        {
            if (!string.IsNullOrEmpty(directoryName))
            {
                Directory.CreateDirectory(directoryName);
            }
        }

        public Stream OpenFileToRead(string fileName)
        {
            return File.OpenRead(fileName);
        }

        public Stream OpenFileToWrite(string fileName)
        {
            return File.Open(fileName, FileMode.Create, FileAccess.Write);
        }

        public string ReadFileAsString(string fileName)
        {
            return File.ReadAllText(fileName);
        }

        public IEnumerable<string> ReadFileAsStringLines(string fileName)
        {
            return File.ReadAllLines(fileName);
        }

        public void SaveToFile(string fileName, string contents, Encoding encoding)
        {
            File.WriteAllText(fileName, contents, encoding);
        }

        public void WriteFile(string fileName, string contents, Encoding encoding)
        {
            File.WriteAllText(fileName, contents, encoding);
        }

        public void CopyFile(string sourceFileName, string destinationFileName)
        {
            // Mono empties a file copied onto itself; there is nothing to copy then
            if (Path.GetFullPath(sourceFileName) == Path.GetFullPath(destinationFileName))
            {
                return;
            }

            File.Copy(sourceFileName, destinationFileName, true);
        }

        public void MoveFile(string sourceFileName, string destinationFileName)
        {
            if (File.Exists(destinationFileName))
            {
                File.Delete(destinationFileName);
            }

            File.Move(sourceFileName, destinationFileName);
        }

        public IFileInformation GetFileInformation(string fileName)
        {
            return new FileInformation(new FileInfo(fileName));
        }

        private class FileInformation : IFileInformation
        {
            private readonly FileInfo fileInfo;

            public FileInformation(FileInfo fileInfo)
            {
                this.fileInfo = fileInfo;
            }

            public long Length
            {
                get { return this.fileInfo.Length; }
            }
        }
    }
}
