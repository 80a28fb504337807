namespace Maperitive.Services.Watchers
{
    using System;
    using System.IO;

    /// <summary>
    /// Watches updates of the specified file.
    /// </summary>
    public class FileUpdateWatcher : IUpdateWatcher
    {
        // To detect redundant calls
        private bool disposed = false;

        #region Private fields

        private readonly Action<object, FileSystemEventArgs> fileChangedAction;
        private readonly string fileName;
        private FileSystemWatcher fileSystemWatcher;
        private DateTime lastUpdate;

        private const int MinIntervalBetweenChanges = 1000;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="FileUpdateWatcher"/> class.
        /// </summary>
        /// <param name="fileName">Name of the file.</param>
        public FileUpdateWatcher(string fileName)
        {
            this.fileName = fileName;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FileUpdateWatcher"/> class.
        /// </summary>
        /// <param name="fileName">Name of the file.</param>
        /// <param name="fileChangedAction">The file changed action.</param>
        public FileUpdateWatcher(string fileName, Action<object, FileSystemEventArgs> fileChangedAction)
        {
            this.fileName = fileName;
            this.fileChangedAction = fileChangedAction;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the name of the file being watched.
        /// </summary>
        /// <value>The name of the file.</value>
        public string FileName
        {
            get { return this.fileName; }
        }

        #endregion

        #region IUpdateWatcher members

        /// <summary>
        /// Starts watching for the file changed events.
        /// </summary>
        public void Start()
        {
            this.fileSystemWatcher = new FileSystemWatcher(
                Path.GetDirectoryName(Path.GetFullPath(this.fileName)),
                Path.GetFileName(this.fileName));
            this.fileSystemWatcher.NotifyFilter = NotifyFilters.LastWrite | NotifyFilters.Size;
            this.fileSystemWatcher.Changed += this.OnFileChanged;
            this.fileSystemWatcher.IncludeSubdirectories = false;
            this.fileSystemWatcher.EnableRaisingEvents = true;
        }

        #endregion

        #region IDisposable members

        /// <summary>
        /// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            // Dispose of this instance
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion

        /// <summary>
        /// Performs the actual handling of file chages.
        /// Default implementation invokes the <see cref="fileChangedAction"/>.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.IO.FileSystemEventArgs"/> instance containing the event data.</param>
#if CODE_ANALYSIS
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Security", "CA2109:ReviewVisibleEventHandlers")]
#endif
        protected virtual void OnFileChangedDo(object sender, FileSystemEventArgs e)
        {
            if (this.fileChangedAction != null)
            {
                this.fileChangedAction(sender, e);
            }
        }

        /// <summary>
        /// Dispose of this instance
        /// </summary>
        /// <param name="disposing"></param>
        protected virtual void Dispose(bool disposing)
        {
            if (!this.disposed)
            {
                if (disposing)
                {
                    // Dispose managed resources.
                    if (this.fileSystemWatcher != null)
                    {
                        this.fileSystemWatcher.Dispose();
                        this.fileSystemWatcher = null;
                    }

                    this.DisposeOfManagedResources();
                }
            }
            this.disposed = true;
        }

        /// <summary>
        /// Dispose of managed resources.
        /// </summary>
        protected virtual void DisposeOfManagedResources()
        {
        }

        #region Private methods

        private void OnFileChanged(object sender, FileSystemEventArgs e)
        {
            DateTime now = DateTime.Now;
            // Since there are multiple notifications sent at once - filter the ones that are too close in time.
            if ((now - this.lastUpdate).TotalMilliseconds >= MinIntervalBetweenChanges)
            {
                this.OnFileChangedDo(sender, e);
                this.lastUpdate = now;
            }
        }

        #endregion
    }
}
