using Brejc.Common.Tasks;
using Karta;

namespace Maperitive.Services
{
    /// <summary>
    /// An interface that defines the contract that map data loaders need to fulfil.
    /// </summary>
    public interface IMapDataSourceFileLoader
    {
        /// <summary>
        /// Determines whether this loader can load the specified file type.
        /// </summary>
        /// <param name="fileName">Name of the file.</param>
        /// <returns>
        /// 	<c>true</c> if the loader can load the file; otherwise, <c>false</c>.
        /// </returns>
        bool CanHandleFile(string fileName);

        /// <summary>
        /// Creates a map data source instance loaded with the specified file.
        /// </summary>
        /// <param name="fileName">Name of the file.</param>
        /// <returns>An initialized and loaded instance of <see cref="IMapDataSource" />.</returns>
        IMapDataSource Load(string fileName, ITaskExecutionContext context);

        /// <summary>
        /// May return null, as every loader here does; callers must treat null as meaning the
        /// source is not watched for changes.
        /// </summary>
        IUpdateWatcher GetUpdateWatcher(IMapDataSource mapDataSource);
    }
}
