namespace Maperitive.Services
{
    public interface IZipper
    {
        /// <summary>
        /// Unzips the specified zip file.
        /// </summary>
        /// <param name="zipFileName">Name of the zip file.</param>
        /// <param name="destinationDir">The destination directory.</param>
        void Unzip(string zipFileName, string destinationDir);
    }
}
