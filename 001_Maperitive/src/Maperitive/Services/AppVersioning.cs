/*
 * Keeps the application's version history: it loads the history from an XML file in the Settings
 * application directory when constructed, and StoreHistory replaces it in memory and writes it
 * back. IsLatestVersion and LatestVersionInfo both treat the first entry of Versions as the newest
 * release. IsLatestVersion compares that entry with the running version, answering true when there
 * is nothing to compare against.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using Brejc.Common.FileSystem;

namespace Maperitive.Services
{
    public class AppVersioning : IAppVersioning
    {
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(typeof(AppVersioning));

        /// <summary>
        /// Holds the loaded history, or an empty one when no file exists; StoreHistory replaces it.
        /// </summary>
        private AppVersionHistory history;

        private readonly IFileSystem fileSystem;
        private readonly IApplicationInfo appInfo;

        public AppVersioning(IFileSystem fileSystem, IApplicationInfo appInfo)
        {
            this.fileSystem = fileSystem;
            this.appInfo = appInfo;
            LoadHistory();
        }
        #region Properties

        /// <summary>
        /// Gets a value indicating whether the current Maperitive version is the latest one.
        /// </summary>
        /// <value>
        /// <c>true</c> if this the latest version; otherwise, <c>false</c>.
        /// </value>
        public bool IsLatestVersion
        {
            get
            {
                // Without a history there is nothing newer to report, so the current version
                // counts as latest.
                if (history == null)
                {
                    return true;
                }
                // An empty history, such as one created when the file is missing, also counts as
                // latest.
                if (history.Versions.Count == 0)
                {
                    return true;
                }
                Version currentAppVersion = appInfo.AppVersion;
                // Entry 0 is taken as the newest, so this relies on the order in which the history
                // was stored. The Version constructor throws if the stored string is not a valid
                // version.
                Version latestVersion = new Version(history.Versions[0].Version);

                if (log.IsDebugEnabled)
                {
                    log.DebugFormat("Current version: {0}, latest version: {1}", currentAppVersion, latestVersion);
                }
                // For example, a running 2.3.0 against a stored "2.3.1" gives false, while equal
                // versions give true.
                return (currentAppVersion >= latestVersion);
            }
        }

        /// <summary>
        /// Gets the version info for the latest version of Maperitive.
        /// </summary>
        public AppVersionInfo LatestVersionInfo
        {
            get
            {
                // Returns the same first entry that IsLatestVersion compares against, with no
                // guard for null or empty history.
                return history.Versions[0];
            }
        }

        #endregion
        #region Private methods

        private string AppHistoryFileName
        {
            get
            {
                // The path is rebuilt on every access from the Settings application directory.
                return Path.Combine(appInfo.GetAppDirectoryPath("Settings"), "AppVersionHistory.xml");
            }
        }

        private void LoadHistory()
        {
            // Starts from an empty history, so a missing file leaves no versions and
            // IsLatestVersion reports true.
            this.history = new AppVersionHistory();
            if (this.fileSystem.DoesFileExist(this.AppHistoryFileName))
            {
                using (Stream stream = this.fileSystem.OpenFileToRead(this.AppHistoryFileName))
                {
                    var serializer = new XmlSerializer(typeof(AppVersionHistory));
                    this.history = (AppVersionHistory)serializer.Deserialize(stream);                    
                }                
            }
        }

        #endregion
        #region IAppVersioning implementation

        public void StoreHistory(AppVersionHistory history)
        {
            // Memory is updated before writing, so the new history is in effect even if the file
            // write then throws.
            this.history = history;

            string folderPath = this.appInfo.GetAppDirectoryPath("Settings");
            // Creates the Settings folder first, because a first save may come before the folder
            // exists.
            this.fileSystem.EnsureDirectoryExists(folderPath);

            using (Stream stream = this.fileSystem.OpenFileToWrite(this.AppHistoryFileName))
            {
                var serializer = new XmlSerializer(typeof(AppVersionHistory));
                serializer.Serialize(stream, history);
            }
        }

        #endregion

    }
}
