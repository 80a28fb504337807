// Stand-in for the missing Karta map engine: map data layers and sources and the base class of layers.
using System;
using System.Collections.Generic;
using Brejc.Common.Tasks;
using Brejc.Geometry;
using Karta.RenderingRules;

namespace Karta
{
    public interface IMapDataLayer : IDisposable
    {
        int LayerId { get; set; }

        BoundingBox BoundingBox { get; }

        string Description { get; }

        bool IsSystem { get; }

        bool IsReloadable { get; }

        bool IsVisible { get; set; }

        bool UsesWeb { get; }

        bool IsRulesDriven { get; }

        string AttributionText { get; set; }

        void SetRules(IRenderingRuleset rules);

        void Reload(ITaskExecutionContext taskExecutionContext);

        void RegisterPaintingSlots(IMapPaintingSlotsRegistry mapPaintingSlotsRegistry);

        IMapDataLayer CloneLayer();
    }

    public interface IMapDataSource
    {
        BoundingBox BoundingBox { get; }

        IMapDataLayer CreateLayer();
    }

    public interface IRulesDrivenMapDataLayer : IMapDataLayer
    {
        IRenderingRuleset Rules { get; }
    }

    public interface IFileBased
    {
        event EventHandler<FileBasedSavedEventArgs> Saved;

        string FileName { get; set; }

        bool IsSaved { get; }

        void Save(string fileName, IList<string> savedFiles);
    }

    public class FileBasedSavedEventArgs : EventArgs
    {
        public FileBasedSavedEventArgs(IFileBased fileBased)
        {
            this.FileBased = fileBased;
        }

        public IFileBased FileBased { get; private set; }
    }

    public abstract class MapDataLayerBase : IMapDataLayer
    {
        private static int lastLayerId;
        private bool isVisible;

        protected MapDataLayerBase()
        {
            this.LayerId = System.Threading.Interlocked.Increment(ref lastLayerId);
            this.isVisible = true;
        }

        public event EventHandler<MapDataLayerEventArgs> MapDataLayerUpdated;

        public int LayerId { get; set; }

        public abstract BoundingBox BoundingBox { get; }

        public abstract string Description { get; }

        public abstract bool IsSystem { get; }

        public abstract bool IsReloadable { get; }

        public virtual bool IsVisible
        {
            get
            {
                return this.isVisible;
            }

            set
            {
                this.isVisible = value;
                this.InvokeMapDataLayerUpdated();
            }
        }

        public abstract bool UsesWeb { get; }

        public bool IsRulesDriven
        {
            get { return this is IRulesDrivenMapDataLayer; }
        }

        public string AttributionText { get; set; }

        public virtual void SetRules(IRenderingRuleset rules)
        {
        }

        /// <summary>
        /// Repaints the layer when its ruleset is reloaded.
        /// </summary>
        protected void WatchRules(IRenderingRuleset oldRules, IRenderingRuleset newRules)
        {
            RenderingRuleset oldRuleset = oldRules as RenderingRuleset;
            if (oldRuleset != null)
            {
                oldRuleset.Changed -= this.OnRulesChanged;
            }

            RenderingRuleset newRuleset = newRules as RenderingRuleset;
            if (newRuleset != null)
            {
                newRuleset.Changed += this.OnRulesChanged;
            }
        }

        private void OnRulesChanged(object sender, EventArgs e)
        {
            this.InvokeMapDataLayerUpdated();
        }

        public abstract void Reload(ITaskExecutionContext taskExecutionContext);

        public abstract void RegisterPaintingSlots(IMapPaintingSlotsRegistry mapPaintingSlotsRegistry);

        public abstract IMapDataLayer CloneLayer();

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
        }

        protected void InvokeMapDataLayerUpdated()
        {
            EventHandler<MapDataLayerEventArgs> handler = this.MapDataLayerUpdated;
            if (handler != null)
            {
                handler(this, new MapDataLayerEventArgs(this));
            }
        }
    }
}
