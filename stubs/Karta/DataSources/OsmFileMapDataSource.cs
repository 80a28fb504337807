// Stand-in for the missing Karta map engine: OSM data loaded from a file (XML or PBF) and the layer that shows it by the rules.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Brejc.Common.FileSystem;
using Brejc.Common.Tasks;
using Brejc.Geometry;
using Brejc.OsmLibrary;
using Brejc.OsmLibrary.Features;
using Karta.MapPainting;
using Karta.RenderingRules;

namespace Karta.DataSources
{
    public class OsmFileMapDataSource : IMapDataSource
    {
        private readonly IFileSystem fileSystem;
        private bool isPbf;

        public OsmFileMapDataSource(IFileSystem fileSystem)
        {
            this.fileSystem = fileSystem;
            this.OsmData = new InMemoryOsmDatabase();
        }

        public string FileName { get; set; }

        public IInMemoryOsmDataSource OsmData { get; set; }

        public BoundingBox BoundingBox
        {
            get { return OsmBoundingBoxOf(this.OsmData); }
        }

        public IMapDataLayer CreateLayer()
        {
            return new OsmFileLayer(this, this.fileSystem);
        }

        public void LoadXmlFile(string fileName, ITaskExecutionContext taskExecutionContext)
        {
            this.FileName = fileName;
            this.isPbf = false;
            this.OsmData = InMemoryOsmDatabase.FromXmlFile(fileName, this.fileSystem, taskExecutionContext);
        }

        public void LoadPbfFile(string fileName, ITaskExecutionContext taskExecutionContext)
        {
            this.FileName = fileName;
            this.isPbf = true;
            this.OsmData = InMemoryOsmDatabase.FromPbfFile(fileName, this.fileSystem, taskExecutionContext);
        }

        public void Reload(ITaskExecutionContext taskExecutionContext)
        {
            IInMemoryOsmDataSource data = this.isPbf
                ? InMemoryOsmDatabase.FromPbfFile(this.FileName, this.fileSystem, taskExecutionContext)
                : InMemoryOsmDatabase.FromXmlFile(this.FileName, this.fileSystem, taskExecutionContext);
            this.OsmData = data;
            if (this.Reloaded != null)
            {
                this.Reloaded(this, EventArgs.Empty);
            }
        }

        internal event EventHandler Reloaded;

        internal static BoundingBox OsmBoundingBoxOf(IInMemoryOsmDataSource data)
        {
            Bounds2 bounds = data.CalculateBounds();
            return bounds.IsEmpty ? new BoundingBox(4326) : new BoundingBox(4326, bounds);
        }
    }

    public class OsmFileLayer : MapDataLayerBase, IRulesDrivenMapDataLayer, IFileBased, IQueryable
    {
        private readonly OsmFileMapDataSource source;
        private readonly IFileSystem fileSystem;
        private IRenderingRuleset rules;

        public OsmFileLayer(OsmFileMapDataSource source, IFileSystem fileSystem)
        {
            this.source = source;
            this.fileSystem = fileSystem;
            this.IsSaved = source.FileName != null;
            this.source.Reloaded += (s, e) => this.InvokeMapDataLayerUpdated();
        }

        public event EventHandler<FileBasedSavedEventArgs> Saved;

        public IInMemoryOsmDataSource OsmData
        {
            get { return this.source.OsmData; }
        }

        public IRenderingRuleset Rules
        {
            get { return this.rules; }
        }

        public string FileName
        {
            get { return this.source.FileName; }
            set { this.source.FileName = value; }
        }

        public bool IsSaved { get; private set; }

        public IFeatureQueryExecutor FeatureQueryExecutor
        {
            get { return new InMemoryOsmFeatureQueryExecutor(this.OsmData); }
        }

        public override BoundingBox BoundingBox
        {
            get { return OsmFileMapDataSource.OsmBoundingBoxOf(this.OsmData); }
        }

        public override string Description
        {
            get { return "OSM file"; }
        }

        public override bool IsSystem
        {
            get { return false; }
        }

        public override bool IsReloadable
        {
            get { return this.source.FileName != null; }
        }

        public override bool UsesWeb
        {
            get { return false; }
        }

        public override void SetRules(IRenderingRuleset rules)
        {
            this.WatchRules(this.rules, rules);
            this.rules = rules;
            this.InvokeMapDataLayerUpdated();
        }

        public override void Reload(ITaskExecutionContext taskExecutionContext)
        {
            this.source.Reload(taskExecutionContext);
        }

        public void Save(string fileName, IList<string> savedFiles)
        {
            new OsmXmlWriter().Write(fileName, this.fileSystem, this.OsmData);
            savedFiles.Add(fileName);
            this.FileName = fileName;
            this.IsSaved = true;
            if (this.Saved != null)
            {
                this.Saved(this, new FileBasedSavedEventArgs(this));
            }
        }

        public override void RegisterPaintingSlots(IMapPaintingSlotsRegistry mapPaintingSlotsRegistry)
        {
            if (this.rules != null)
            {
                OsmRulesPaintableElement.RegisterSlots(mapPaintingSlotsRegistry, this.LayerId, this.OsmData, this.rules);
            }
        }

        public override IMapDataLayer CloneLayer()
        {
            OsmFileLayer clone = new OsmFileLayer(this.source, this.fileSystem);
            clone.LayerId = this.LayerId;
            clone.rules = this.rules;
            clone.IsVisible = this.IsVisible;
            clone.IsSaved = this.IsSaved;
            return clone;
        }

        public override string ToString()
        {
            return this.FileName == null
                ? "OSM data"
                : string.Format(CultureInfo.InvariantCulture, "OSM file '{0}'", Path.GetFileName(this.FileName));
        }
    }
}
