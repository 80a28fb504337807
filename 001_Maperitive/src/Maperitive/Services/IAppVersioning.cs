namespace Maperitive.Services
{
    /// <summary>
    /// A service that handles version inforamtion about Maperitive. It keeps track of all versions.
    /// </summary>
    public interface IAppVersioning
    {
        /// <summary>
        /// Gets a value indicating whether the current Maperitive version is the latest one.
        /// </summary>
        bool IsLatestVersion { get; }

        /// <summary>
        /// Gets the version info for the latest version of Maperitive.
        /// </summary>
        AppVersionInfo LatestVersionInfo { get; }

        /// <summary>
        /// Stores the version history.
        /// </summary>
        /// <param name="history">The history.</param>
        void StoreHistory(AppVersionHistory history);
    }
}
