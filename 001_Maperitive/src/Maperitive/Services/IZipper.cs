using Brejc.Common.FileSystem;
using Brejc.Common.Tasks;

namespace Maperitive.Services
{
    /// <summary>
    /// Creates and extracts zip archives. Zip reports through the task context, and the compression
    /// level is nullable, so callers may leave it unset.
    /// </summary>
    public interface IZipper
    {
        /// <summary>
        /// Unzips the specified zip file.
        /// </summary>
        /// <param name="zipFileName">Name of the zip file.</param>
        /// <param name="destinationDir">The destination directory.</param>
        void Unzip(string zipFileName, string destinationDir);

        /// <summary>
        /// Zips the files of the file set into the specified zip file, naming the entries relative to the set's base directory.
        /// </summary>
        void Zip(ITaskExecutionContext context, string zipFileName, FileSet files, int? compressionLevel);
    }
}
