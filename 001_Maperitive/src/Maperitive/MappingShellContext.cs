namespace Maperitive
{
    using Brejc.OsmLibrary.Features;
    using Karta;
    using Karta.MapControlling;
    using Maperitive.Services;
    using System;
    using System.Collections.Generic;
    using Maperitive.Services.Watchers;

    /// <summary>
    /// Represents a shell context - data manipulated by the commands executed by the shell.
    /// Note that this instance will be kept in chest across all commands, therefore we should
    /// implement IDisposable and possibly keep this instance as small as possible - we should not build any map
    /// related structures those should be moved to some other instances.
    /// </summary>
    public class MappingShellContext : IDisposable
    {
        private readonly Karta.MapControlling.IMainMapContext mainMapContext;
        /// <summary>
        /// The watchers belong to this context. Each is disposed when its file layer is removed or
        /// when the context is disposed.
        /// </summary>
        private readonly List<IUpdateWatcher> updateWatchers = new List<IUpdateWatcher>();
        private bool disposed;
        /// <summary>
        /// Kept here only so results survive between separate command calls.
        /// </summary>
        private FeatureQueryResults featureQueryResults;

        /// <summary>
        /// Initializes a new instance of the <see cref="MappingShellContext"/> class.
        /// </summary>
        /// <param name="mainMapContext">The main map context.</param>
        public MappingShellContext(IMainMapContext mainMapContext)
        {
            this.mainMapContext = mainMapContext;
        }

        /// <summary>
        /// Gets or sets the feature query results.
        /// </summary>
        /// <remarks>This property is here just so that the results are kept between individual command calls.</remarks>
        /// <value>The feature query results.</value>
        public FeatureQueryResults FeatureQueryResults
        {
            get { return this.featureQueryResults; }
            set { this.featureQueryResults = value; }
        }

        /// <summary>
        /// Adds the map layer.
        /// </summary>
        /// <param name="layer">The layer.</param>
        public void AddMapLayer(IMapDataLayer layer)
        {
            mainMapContext.MainMap.AddLayer(layer);
        }

        /// <summary>
        /// Adds the map layer.
        /// </summary>
        /// <param name="layer">The layer.</param>
        /// <param name="updateWatcher">The update watcher.</param>
        public void AddMapLayer(IMapDataLayer layer, IUpdateWatcher updateWatcher)
        {
            mainMapContext.MainMap.AddLayer(layer);

            // A null watcher is allowed, and the layer is still added. The watcher is listed
            // before Start, so Dispose still reaches it if Start throws.
            if (updateWatcher != null)
            {
                this.updateWatchers.Add(updateWatcher);
                updateWatcher.Start();
            }
        }

        /// <summary>
        /// Removes the layer.
        /// </summary>
        /// <param name="layer">The layer.</param>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1800:DoNotCastUnnecessarily")]
        public void RemoveLayer(IMapDataLayer layer)
        {
            // Only file-based layers have a watcher looked up, by file name and ignoring case. The
            // watcher goes before the layer is removed from the map.
            if (layer is IFileBased)
            {
                RemoveFileWatcher((layer as IFileBased).FileName);
            }  
            mainMapContext.MainMap.RemoveLayer(layer);
        }

        /// <summary>
        /// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Dispose of the object.
        /// </summary>
        /// <param name="disposing">True when called from Dispose(), false when called from Finalize().</param>
        protected virtual void Dispose(bool disposing)
        {
            // The flag turns repeated Dispose calls into no-ops.
            if (!this.disposed)
            {
                // Watchers are managed objects, so they are touched only on the disposing path.
                if (disposing)
                {
                    this.DisposeOfMapFileWatchers();
                }

                this.disposed = true;
            }
        }

        private void DisposeOfMapFileWatchers()
        {
            // Disposes and removes the front entry until the list is empty.
            while (updateWatchers.Count > 0)
            {
                this.updateWatchers[0].Dispose();
                this.updateWatchers.RemoveAt(0);
            }
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1800:DoNotCastUnnecessarily")]
        private void RemoveFileWatcher(string fileName)
        {
            // Only the first matching watcher is removed. The loop breaks right after RemoveAt, so
            // the shifted indexes are never read.
            for (int i = 0; i < this.updateWatchers.Count; i++)
            {
                var updateWatcher = this.updateWatchers[i];
                if (updateWatcher is FileUpdateWatcher)
                {
                    var fileUpdateWatcher = (FileUpdateWatcher)updateWatcher;
                    if (String.Compare(fileUpdateWatcher.FileName, fileName, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        // Taken out of the list before it is disposed.
                        this.updateWatchers.RemoveAt(i);
                        updateWatcher.Dispose();
                        break;
                    }
                }
            }
        }
    }
}
