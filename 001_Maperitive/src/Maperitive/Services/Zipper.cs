using System.IO;
using Brejc.Common.FileSystem;
using Brejc.Common.Tasks;
using ICSharpCode.SharpZipLib.Core;
using ICSharpCode.SharpZipLib.Zip;

namespace Maperitive.Services
{
    /// <summary>
    /// Keeps per-call state in fields, so one instance must not run two operations at once.
    /// </summary>
    public class Zipper : IZipper
    {
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(typeof(Zipper));

        private byte[] buffer;
        private string destinationDir;
        private ZipFile zipFile;

        #region IZipper Members

        /// <summary>
        /// Unzips the specified zip file.
        /// </summary>
        /// <param name="zipFileName">Name of the zip file.</param>
        /// <param name="destinationDir">The destination directory.</param>
        public void Unzip(string zipFileName, string destinationDir)
        {
            this.destinationDir = destinationDir;
            // Stored in a field so ExtractFileEntry can open entry streams; it is valid only
            // inside this using block.
            using (zipFile = new ZipFile(zipFileName))
            {
                foreach (ZipEntry entry in zipFile)
                {
                    if (entry.IsFile)
                    {
                        //extract files
                        ExtractEntry(entry);
                    }
                    else if (entry.IsDirectory)
                    {
                        //extract directory
                        ExtractEntry(entry);
                    }
                }
            }
        }

        public void Zip(ITaskExecutionContext context, string zipFileName, FileSet files, int? compressionLevel)
        {
            using (ZipOutputStream zipStream = new ZipOutputStream(File.Create(zipFileName)))
            {
                // Level 6 is used when none is given; SharpZipLib accepts 0 to 9.
                zipStream.SetLevel(compressionLevel ?? 6);
                foreach (string file in files.Files)
                {
                    string fileName = files.BaseDir != null ? Path.Combine(files.BaseDir, file) : file;
                    // Entry names are relative to BaseDir, for example BaseDir "C:\data" and file
                    // "maps\a.osm" give "maps\a.osm". Without BaseDir only the bare file name is
                    // kept.
                    string entryName = files.BaseDir != null && fileName.StartsWith(files.BaseDir, System.StringComparison.OrdinalIgnoreCase)
                        ? fileName.Substring(files.BaseDir.Length).TrimStart('/', '\\') : Path.GetFileName(fileName);
                    // CleanName turns the name into zip form with forward slashes and no drive or
                    // leading slash.
                    zipStream.PutNextEntry(new ZipEntry(ZipEntry.CleanName(entryName)) { DateTime = File.GetLastWriteTime(fileName) });
                    using (FileStream fileStream = File.OpenRead(fileName))
                    {
                        StreamUtils.Copy(fileStream, zipStream, new byte[4096]);
                    }
                }
            }
        }

        private void ExtractEntry(ZipEntry entry)
        {
            // Entries with an unsupported compression method are skipped without error.
            bool doExtractCurrentEntry = entry.IsCompressionMethodSupported();
            string targetName = entry.Name;

            if (doExtractCurrentEntry)
            {
                targetName = Path.GetFullPath(Path.Combine(destinationDir, entry.Name));

                if (log.IsDebugEnabled)
                {
                    log.DebugFormat("Unzipping '{0}' to '{1}'", entry.Name, targetName);
                }

                // The resolved path must lie inside the destination folder, so names with ".."
                // that lead outside are skipped. The trailing separator keeps "C:\out" from
                // matching "C:\output\x".
                doExtractCurrentEntry = !string.IsNullOrEmpty(targetName)
                    && (targetName + Path.DirectorySeparatorChar).StartsWith(Path.GetFullPath(destinationDir).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar, System.StringComparison.Ordinal);
            }
            string extractionFolderPath = null;
            if (doExtractCurrentEntry)
            {
                if (entry.IsDirectory)
                {
                    extractionFolderPath = targetName;
                }
                else
                {
                    // For a file entry, its containing folder is created first.
                    extractionFolderPath = Path.GetDirectoryName(Path.GetFullPath(targetName));
                }
            }
            //create target folder if it does not exist
            if (doExtractCurrentEntry && (Directory.Exists(extractionFolderPath) == false))
            {
                Directory.CreateDirectory(extractionFolderPath);
            }

            //extract file data if current entry is a file
            if (doExtractCurrentEntry && entry.IsFile)
            {
                ExtractFileEntry(entry, targetName);
            }
        }


        private void ExtractFileEntry(ZipEntry entry, string targetName)
        {
            using (FileStream outputStream = File.Create(targetName))
            {
                if (buffer == null)
                {
                    // Allocated once and then reused for every entry of the archive.
                    buffer = new byte[4096];
                }
                StreamUtils.Copy(zipFile.GetInputStream(entry), outputStream, buffer);
            }
            // Set after the output stream is closed, so the later write does not overwrite the
            // timestamp.
            File.SetLastWriteTime(targetName, entry.DateTime);
        }
        #endregion
    }
}
