namespace Maperitive.Services
{
    /// <summary>
    /// An interface that defines the contract that a file recognizer needs to fulfil.
    /// </summary>
    public interface IMapDataSourceFileRecognizer
    {
        /// <summary>
        /// Recognizes which loader should be used.
        /// </summary>
        /// <param name="fileName">Name of the file.</param>
        /// <returns>The appropriate map data source loader.</returns>
        IMapDataSourceFileLoader RecognizeFile(string fileName);
    }
}
