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

        protected MapDataLayerBase()
        {
            this.LayerId = System.Threading.Interlocked.Increment(ref lastLayerId);
            this.IsVisible = true;
        }

        public event EventHandler<MapDataLayerEventArgs> MapDataLayerUpdated;

        public int LayerId { get; set; }

        public abstract BoundingBox BoundingBox { get; }

        public abstract string Description { get; }

        public abstract bool IsSystem { get; }

        public abstract bool IsReloadable { get; }

        public virtual bool IsVisible { get; set; }

        public abstract bool UsesWeb { get; }

        public bool IsRulesDriven
        {
            get { return this is IRulesDrivenMapDataLayer; }
        }

        public string AttributionText { get; set; }

        public virtual void SetRules(IRenderingRuleset rules)
        {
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
