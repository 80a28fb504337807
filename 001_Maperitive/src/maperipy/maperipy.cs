#pragma warning disable 0169
#pragma warning disable 0105

using System;
using System.Collections.Generic;
using System.Linq;
using Brejc.OsmLibrary;
using Brejc.OsmLibrary.CoastlinesProcessing;
using IronPython.Runtime;
using List = IronPython.Runtime.PythonList;
using Karta;
using Karta.DataSources;
using System.Linq.Expressions;
using Brejc.Cartography.AutoLabelPlacement;
using Brejc.Common.FileSystem;
using Brejc.Common.Parsing;
using Brejc.Cartography;
using System.Globalization;
using Maperitive;
using Karta.RenderingRules;
using System.Windows.Forms;
using Deska.Mvp;
using Deska.Infrastructure;
using Maperitive.Infrastructure;
using Deska.Theming;
using Maperitive.Services;
using Maperitive.Commands;
using Maperitive.Gui;
using Maperitive.Gui.Views;
using Maperitive.Gui.Presenters;
using Maperitive.Processing;
using Maperitive.Updating;
using Maperitive.Processing.Tasks;
using Maperitive.CommandLine;
using System.CodeDom.Compiler;
using FileMode = System.IO.FileMode;
using Brejc.Geometry;
using Brejc.Common.Tasks;
using System.IO;
using IParameterInfo = Karta.IParameterInfo;
using System.Diagnostics.CodeAnalysis;
using Brejc.Common.Misc;
using Karta.Infrastructure;


namespace maperipy.osm {
  [GeneratedCodeAttribute("python", "1.0")]
  public   class Coastline {
    
    
    private readonly CoastlineAsPoints nativeCoastline;
    
    private readonly bool hasBeenProcessed;
    
    private Geometry _geom;
    
    
    [MaperipyDocsIgnore()]
    public Coastline(CoastlineAsPoints nativeCoastline, bool hasBeenProcessed) {
      
      this.nativeCoastline = nativeCoastline;
      this.hasBeenProcessed = hasBeenProcessed;
      CreateGeometry();
    }
    
    
    public bool was_processed {
      get {
        return hasBeenProcessed;
      }
    }
    
    public bool was_extended {
      get {
        return nativeCoastline.WasExtended;
      }
    }
    
    public bool is_closed {
      get {
        return nativeCoastline.IsClosed;
      }
    }
    
    public bool encloses_land {
      get {
        return nativeCoastline.IsLand;
      }
    }
    
    public Geometry geom {
      get {
        return _geom;
      }
    }
    
    private void CreateGeometry() {
      System.Collections.Generic.IList<Point> points = nativeCoastline.Points.ToPyPoints();
      if (is_closed) {
        _geom = new LinearRing(points);
        return;
      }
      _geom = new LineString(points);
    }
  }
  
  [GeneratedCodeAttribute("python", "1.0")]
  public   class CoastlineProcessor {
    public CoastlineProcessorResult run(OsmData osm) {
      var processor = new Brejc.OsmLibrary.CoastlinesProcessing.CoastlineProcessor(osm.OsmDB);
      try {
        processor.Process();
        return CoastlineProcessorResult.Successful(processor);
      } catch (CoastlineProcessingException e) {
        return CoastlineProcessorResult.Failed(processor, e);
      }
    }
  }
  
  [GeneratedCodeAttribute("python", "1.0")]
  public class CoastlineProcessorResult {
    
    private bool processingSuccessful = false;
    
    private Brejc.OsmLibrary.CoastlinesProcessing.CoastlineProcessor nativeProcessor;
    
    private CoastlineProcessingException exception;
    
    
    public static CoastlineProcessorResult Successful(Brejc.OsmLibrary.CoastlinesProcessing.CoastlineProcessor nativeProcessor) {
      
      return new CoastlineProcessorResult(nativeProcessor){processingSuccessful = true};
    }
    
    public static CoastlineProcessorResult Failed(Brejc.OsmLibrary.CoastlinesProcessing.CoastlineProcessor nativeProcessor, CoastlineProcessingException exception) {
      
      return new CoastlineProcessorResult(nativeProcessor){
        processingSuccessful = false, 
        exception = exception};
    }
    
    
    public bool success {
      get {
        return processingSuccessful;
      }
    }
    
    public string error_code {
      get {
        return exception != null ? exception.ErrorCode.ToString() : string.Empty;
      }
    }
    
    public bool all_closed {
      get {
        return nativeProcessor.AllClosed;
      }
    }
    
    public bool island_mode {
      get {
        return nativeProcessor.IslandMode;
      }
    }
    
    public System.Collections.Generic.IList<Coastline> coastlines {
      get {
        return _coastlines;
      }
    }
    
    public System.Collections.Generic.IList<BoundingBox> bboxes {
      get {
        return nativeProcessor.CoastlinesProcessed.BoundsToUse.Select(x => new BoundingBox(4326, x)).ToArray();
      }
    }
    
    private System.Collections.Generic.List<Coastline> _coastlines = new System.Collections.Generic.List<Coastline>();
    
    
    private CoastlineProcessorResult(Brejc.OsmLibrary.CoastlinesProcessing.CoastlineProcessor nativeProcessor) {
      
      this.nativeProcessor = nativeProcessor;
      CollectCoastlines();
    }
    
    private void CollectCoastlines() {
      _coastlines.AddRange(nativeProcessor.CoastlinesProcessed.CoastlinesToRender.Select(nativeC => new Coastline(nativeC, true)));
      _coastlines.AddRange(nativeProcessor.UnprocessedCoastlines.Select(nativeC => new Coastline(nativeC, false)));
    }
  }
  
  [GeneratedCodeAttribute("python", "1.0")]
  public   class OsmLayer : MapLayer {

    public override string layer_type { get { return "OsmLayer"; } }

    public OsmData osm {
      get {
        return new OsmData(((OsmFileLayer)Layer).OsmData);
      }
    }

    
    
    internal OsmLayer(OsmFileLayer layer) : 
            base(layer) {
      
    }
  }
  
  [GeneratedCodeAttribute("python", "1.0")]
  public   class OsmData : OsmDataSource {
    
    
    private IInMemoryOsmDataSource db;
    
    
    public OsmData() {
      
      db = new InMemoryOsmDatabase();
    }
    
    [MaperipyDocsIgnore()]
    public OsmData(IInMemoryOsmDataSource inMemoryOsmDatabase) {
      
      db = inMemoryOsmDatabase;
    }
    
    
    public IEnumerable<BoundingBox> bboxes {
      get {
        return this.db.BoundingBoxes.Select(osmBoundingBox => new BoundingBox(4326, osmBoundingBox.Bounds));
      }
    }
    
    public IInMemoryOsmDataSource OsmDB {
      get {
        return db;
      }
    }
    
    public void add_node(OsmNode node) {
      this.db.AddNode((global::Brejc.OsmLibrary.OsmNode)node.NativeObj);
    }
    
    public void add_relation(OsmRelation relation) {
      this.db.AddRelation((global::Brejc.OsmLibrary.OsmRelation)relation.NativeObj);
    }
    
    public void add_way(OsmWay way) {
      this.db.AddWay((global::Brejc.OsmLibrary.OsmWay)way.NativeObj);
    }
    [CLSCompliant(false)]
    public List find_nodes(Func<OsmNode, bool> filter) {
      List foundNodes = new List();
      foreach (var node in this.db.Nodes) {
        OsmNode pyNode = new OsmNode(node);
        if (filter(pyNode)) {
          foundNodes.Add(pyNode);
        }
      }
      return foundNodes;
    }
    [CLSCompliant(false)]
    public List find_relations(Func<OsmRelation, bool> filter) {
      List foundRelations = new List();
      foreach (var relation in this.db.Relations) {
        OsmRelation pyRelation = new OsmRelation(relation);
        if (filter(pyRelation)) {
          foundRelations.Add(pyRelation);
        }
      }
      return foundRelations;
    }
    [CLSCompliant(false)]
    public List find_ways(Func<OsmWay, bool> filter) {
      List foundWays = new List();
      foreach (var way in this.db.Ways) {
        OsmWay pyWay = new OsmWay(way);
        if (filter(pyWay)) {
          foundWays.Add(pyWay);
        }
      }
      return foundWays;
    }
    [CLSCompliant(false)]
    public Geometry get_way_geometry(long way_id) {
      var nativeWay = db.GetWay(way_id);
      List<Point> points = new List<Point>();
      
      foreach (var nativeRef in nativeWay.Nodes) {
        var nativeNode = this.db.GetNode(nativeRef);
        points.Add(new Point(nativeNode.X, nativeNode.Y));
      }
      if (nativeWay.IsClosed) {
        return new LinearRing(points);
      } else {
        return new LineString(points);
      }
    }
    
    public static OsmData load_xml_file(string file_name) {
      return new OsmData(InMemoryOsmDatabase.FromXmlFile(file_name, App.FileSystem, App.TaskExecutionContext));
    }
    
    public static OsmData load_pbf_file(string file_name) {
      return new OsmData(InMemoryOsmDatabase.FromPbfFile(file_name, App.FileSystem, App.TaskExecutionContext));
    }

    public void save_xml_file(string file_name) {
      var writer = new OsmXmlWriter();
      writer.Settings.GeneratorName = "Maperitive";
      writer.Write(file_name, App.FileSystem, db);
    }
    
    public OsmNode node(long node_id) {
      var nativeNode = this.db.GetNode(node_id);
      return new OsmNode(nativeNode);
    }
    
    public OsmRelation relation(long relation_id) {
      var nativeRelation = db.GetRelation(relation_id);
      return new OsmRelation(nativeRelation);
    }
    
    public OsmWay way(long way_id) {
      var nativeWay = db.GetWay(way_id);
      return new OsmWay(nativeWay);
    }
    
    public bool has_node(long node_id) {
      return this.db.HasNode(node_id);
    }
    
    public bool has_relation(long relation_id) {
      return this.db.HasRelation(relation_id);
    }
    
    public bool has_way(long way_id) {
      return this.db.HasWay(way_id);
    }
  }
  
  [GeneratedCodeAttribute("python", "1.0")]
  public static class OsmNetworksHelper {
    [CLSCompliant(false)]
    public static networks.NetworkPath way_to_network_path(OsmWay way)
    {
      int layerLevel = 0;
      var nativeWay = way.NativeWay;
      if (nativeWay.HasTag("layer")) {
        string layer = nativeWay.GetTagValue("layer");
        try {
          layerLevel = int.Parse(layer, CultureInfo.InvariantCulture);
        } catch (ArgumentNullException) {
          // Ignore.
        } catch (FormatException) {
          // Ignore.
        }
      }
      return new networks.SimpleNetworkPath(way.nodes, layerLevel, OsmNetworksHelper.tags_to_attr(way));
    }
    [CLSCompliant(false)]
    public static Attributes tags_to_attr(OsmObject obj) {
      if (obj.NativeObj.Tags == null) {
        return NullAttributes.Empty;
      }
      else {
        AttributesDictionary attr = new AttributesDictionary();
        foreach (var tag in obj.NativeObj.Tags) {
          attr.add(tag.Key, tag.Value);
        }
        return attr;
      }
    }
  }
  
  [GeneratedCodeAttribute("python", "1.0")]
  public class OsmNode : OsmObject {
    
    private readonly global::Brejc.OsmLibrary.OsmNode nativeNode;
    [MaperipyDocsIgnore()]
    public OsmNode(global::Brejc.OsmLibrary.OsmNode nativeNode) {
      this.nativeNode = nativeNode;
    }
    
    public long id {
      get {
        return nativeNode.ObjectId;
      }
    }
    [CLSCompliant(false)]
    public PythonDictionary tags {
      get {
        PythonDictionary tags = new PythonDictionary();
        if (nativeNode.IsTagged) {
          foreach (var t in this.nativeNode.Tags) {
            tags.Add(t.Key, t.Value);
          }
        }
        return tags;
      }
    }
    
    public global::Brejc.OsmLibrary.OsmObjectBase NativeObj {
      get {
        return nativeNode;
      }
    }
    
    public string get_tag(string key) {
      return nativeNode.GetTag(key).Value;
    }
    
    public bool has_tag(string key) {
      return nativeNode.HasTag(key);
    }
    
    public bool has_tag(string key, string value) {
      return nativeNode.HasTag(key, value);
    }
    
    public void set_tag(string key, string value) {
      nativeNode.SetTag(key, value);
    }
    
    public Point location
    {
      get
      {
    	return new Point(nativeNode.X, nativeNode.Y);
      }
    }
  }
  
  [GeneratedCodeAttribute("python", "1.0")]
  public class OsmRelation : OsmObject {
    
    private readonly global::Brejc.OsmLibrary.OsmRelation nativeRelation;
    [MaperipyDocsIgnore()]
    public OsmRelation(global::Brejc.OsmLibrary.OsmRelation nativeRelation) {
      this.nativeRelation = nativeRelation;
    }
    
    public long id {
      get {
        return nativeRelation.ObjectId;
      }
    }
    [CLSCompliant(false)]
    public List members {
      get {
        List members = new List();
        foreach (var member in this.nativeRelation.EnumerateMembers()) {
          members.Add(new OsmRelationMember(member));
        }
        return members;
      }
    }
    [CLSCompliant(false)]
    public PythonDictionary tags {
      get {
        PythonDictionary tags = new PythonDictionary();
        if (nativeRelation.IsTagged) {
          foreach (var t in this.nativeRelation.Tags) {
            tags.Add(t.Key, t.Value);
          }
        }
        return tags;
      }
    }
    
    public global::Brejc.OsmLibrary.OsmObjectBase NativeObj {
      get {
        return nativeRelation;
      }
    }
    
    public string get_tag(string key) {
      return nativeRelation.GetTag(key).Value;
    }
    
    public bool has_tag(string key) {
      return nativeRelation.HasTag(key);
    }
    
    public bool has_tag(string key, string value) {
      return nativeRelation.HasTag(key, value);
    }
    
    public void set_tag(string key, string value) {
      nativeRelation.SetTag(key, value);
    }
  }
  
  [GeneratedCodeAttribute("python", "1.0")]
  public class OsmRelationMember {
    
    private global::Brejc.OsmLibrary.OsmRelationMember nativeMember;
    [MaperipyDocsIgnore()]
    public OsmRelationMember(global::Brejc.OsmLibrary.OsmRelationMember nativeMember) {
      
      this.nativeMember = nativeMember;
    }
    
    public long ref_id {
      get {
        return nativeMember.MemberReference.ReferenceId;
      }
    }
    
    public OsmReferenceType ref_type {
      get {
        return nativeMember.MemberReference.ReferenceType;
      }
    }
    
    public string role {
      get {
        return nativeMember.Role;
      }
    }
  }
  
  [GeneratedCodeAttribute("python", "1.0")]
  public class OsmWay : OsmObject {
    
    private readonly global::Brejc.OsmLibrary.OsmWay nativeWay;
    [MaperipyDocsIgnore()]
    public OsmWay(global::Brejc.OsmLibrary.OsmWay nativeWay) {
      this.nativeWay = nativeWay;
    }
    
    public long id {
      get {
        return nativeWay.ObjectId;
      }
    }
    
    public bool is_closed {
      get {
        return nativeWay.IsClosed;
      }
    }
    
    public int nodes_count {
      get {
        return nativeWay.NodesCount;
      }
    }
    [CLSCompliant(false)]
    public List nodes {
      get {
        IronPython.Runtime.PythonList nodes = new List();
        foreach (var r in nativeWay.Nodes) {
          nodes.Add(r);
        }
        return nodes;
      }
    }
    [CLSCompliant(false)]
    public PythonDictionary tags {
      get {
        PythonDictionary tags = new PythonDictionary();
        foreach (var t in this.nativeWay.Tags) {
          tags.Add(t.Key, t.Value);
        }
        return tags;
      }
    }
    
    public global::Brejc.OsmLibrary.OsmObjectBase NativeObj {
      get {
        return nativeWay;
      }
    }
    
    public global::Brejc.OsmLibrary.OsmWay NativeWay {
      get {
        return nativeWay;
      }
    }
    
    public string get_tag(string key) {
      return nativeWay.GetTag(key).Value;
    }
    
    public bool has_tag(string key) {
      return nativeWay.HasTag(key);
    }
    
    public bool has_tag(string key, string value) {
      return nativeWay.HasTag(key, value);
    }
    
    public void set_tag(string key, string value) {
      nativeWay.SetTag(key, value);
    }
  }
}

namespace maperipy.Internal {
  
  [GeneratedCodeAttribute("python", "1.0")]
  [MaperipyDocsIgnore()]
  public class PythonPaintDecoration : IPaintableMapElement {
    private readonly int ownerLayerId;
    private readonly Action<PaintingContext> paintAction;
    
    public PythonPaintDecoration(int ownerLayerId, Action<PaintingContext> paint_action) {
      this.ownerLayerId = ownerLayerId;
      paintAction = paint_action;
    }

    public int OwnerLayerId {
      get { return ownerLayerId; }
    }
    
    public void Paint(IMapRenderingContext context) {
      PaintingContext pyContext = new PaintingContext(context);
      paintAction(pyContext);
    }
    
    public void CollectLabels(LabelPlacementProblem labels, IMapRenderingContext context) {
    }
    
    public void PaintLabels(LabelPlacementSolution labels, IMapRenderingContext context) {
    }
    
    public IPaintableMapElement CloneElementForRendering() {
      return new PythonPaintDecoration(ownerLayerId, paintAction);
    }
  }
  
  [GeneratedCodeAttribute("python", "1.0")]
  [MaperipyDocsIgnore()]
  public class PythonPaintableMapElement : IPaintableMapElement {
    private readonly Symbol symbol;
    
    public PythonPaintableMapElement(Symbol symbol) {
      this.symbol = symbol;
    }

    public int OwnerLayerId {
      get { return symbol.OwnerLayer.Layer.LayerId; }
    }
    
    public void Paint(IMapRenderingContext context) {
      PaintingContext pyContext = new PaintingContext(context);
      symbol.paint(pyContext);
    }
    
    public void CollectLabels(LabelPlacementProblem labels, IMapRenderingContext context) {
      PaintingContext pyContext = new PaintingContext(context);
      symbol.collect_labels(labels, pyContext);
    }
    
    public void PaintLabels(LabelPlacementSolution labels, IMapRenderingContext context) {
      PaintingContext pyContext = new PaintingContext(context);
      symbol.paint_labels(labels, pyContext);
    }
    
    public IPaintableMapElement CloneElementForRendering() {
      return new PythonPaintableMapElement(symbol.clone_for_rendering());
    }
  }
  
  [MaperipyDocsIgnore()]
  public class CustomLayerInternal : MapDataLayerBase {

    private List<Symbol> symbols = new List<Symbol>();

    public override Brejc.Geometry.BoundingBox BoundingBox {
      get {
        BoundingBox bbox = null;
        lock (symbols) {
          foreach (var symbol in symbols) {
            var symbolBBox = symbol.bounding_box;
            if (symbolBBox != null) {
              if (bbox == null) {
                bbox = symbolBBox;
              } else {
                if (symbolBBox.srid == bbox.srid) {
                  bbox.extend_with(symbolBBox);
                } else {
                  bbox.extend_with(SrsUtils.transform(symbolBBox, bbox.srid));
                }
              }
            }
          }
        }
        if (bbox != null) {
          return bbox.ToNativeBBox();
        }
        return null;
      }
    }
    
    public override string Description {
      get { return null; }
    }
    
    public override bool IsReloadable {
      get { return false; }
    }

    public override bool IsSystem {
      get { return false; }
    }

    public IList<Symbol> Symbols {
      get { return symbols; }
    }

    public override bool UsesWeb {
      get { return false; }
    }

    public override void Reload(ITaskExecutionContext taskExecutionContext) {
      throw new NotSupportedException();
    }
    
    public void AddSymbol(Symbol symbol) {
      lock (symbols) {
        symbols.Add(symbol);
      }
      InvokeMapDataLayerUpdated();
    }

    public override void RegisterPaintingSlots(IMapPaintingSlotsRegistry mapPaintingSlotsRegistry) {
      PaintingSlots slots = new PaintingSlots(mapPaintingSlotsRegistry);
      lock (symbols) {
        foreach (var symbol in symbols) {
          symbol.register_painting_slots(slots);
        }
      }
    }

    public override IMapDataLayer CloneLayer() {
      lock (symbols) {
        return new CustomLayerInternal {
          symbols = symbols.Select(
            symbol => {
              var cloned = symbol.clone_for_rendering();
              cloned.OwnerLayer = symbol.OwnerLayer;
              return cloned;
            }
          ).ToList()
        };
      }
    }
    
    public void Clear() {
      lock (symbols) {
        symbols.Clear();
      }
      InvokeMapDataLayerUpdated();
    }

    public override string ToString() {
      return "maperipy layer";
    }
    
    protected override void Dispose(bool disposing) {
      foreach (var s in symbols) {
        s.Dispose();
      }
      symbols.Clear();
    }
    
  }
}

namespace Maperitive {
  public class ErrorReporterWithoutChest : IErrorReporter {
    public void ReportError(Exception ex) {
      ErrorReportDialogPresenter reporter = new ErrorReportDialogPresenter(
        new ErrorReportDialog(new ThemeProvider(), null, SyncContextWrapper.NoSync),
        new MailService(new ProgramRunner()),
        new MaperitiveConfiguration(),
        new DumbAppDiagnosticsFactory());
      reporter.SetException(ex);
      reporter.Run();
    }
  }
  
  public   class MaperitiveApplicationShell : IApplicationShell {
    
    private readonly IMainAppPresenter mainApplicationPresenter;
    
    private readonly ITaskScheduler taskScheduler;
    
    private readonly ITaskSchedulingContext taskSchedulingContext;
    
    private readonly ITaskFactory taskFactory;
    
    [SuppressMessage("Microsoft.Performance", "CA1823:AvoidUnusedPrivateFields")]
    private readonly CommandLineSettings commandLineSettings;
    
    
    public MaperitiveApplicationShell(IMainAppPresenter mainApplicationPresenter, ITaskScheduler taskScheduler, ITaskSchedulingContext taskSchedulingContext, ITaskFactory taskFactory, CommandLineSettings commandLineSettings) : 
            base() {
      
      this.mainApplicationPresenter = mainApplicationPresenter;
      this.taskScheduler = taskScheduler;
      this.taskSchedulingContext = taskSchedulingContext;
      this.taskFactory = taskFactory;
      this.commandLineSettings = commandLineSettings;
    }
    
    public bool ConsoleMode {
      get {
        return false;
      }
    }
    
    public int Run() {
      var checkTask = taskFactory.CreateCheckForUpdatesTask();
      
      taskScheduler.RegisterTask(checkTask, new AfterAppGuiBuiltSchedule());
      
      var deleteTask = taskFactory.CreateDeleteTempFilesTask();
      
      taskScheduler.RegisterTask(deleteTask, new AfterAppGuiBuiltSchedule());
      
      taskSchedulingContext.Phase = "Started";
      mainApplicationPresenter.Run();
      return 0;
    }
    
    public void Stop() {
      taskSchedulingContext.Phase = "Stopping";
    }
  }
  
  [Serializable()]
  [SuppressMessage("Microsoft.Design", "CA1032:ImplementStandardExceptionConstructors")]
  public class CommandExecutionException : Exception {
    
    public CommandExecutionException(string message) : 
            base(message) {
    }
    
    public CommandExecutionException(string messageFormat, params object[] args) : 
            base(string.Format(CultureInfo.InvariantCulture, messageFormat, args)) {
    }
    
    protected CommandExecutionException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : 
            base(info, context) {
    }
  }
  
  public class DefaultRenderingRulesLoader : IRenderingRulesLoader {
    
    private readonly global::Karta.RenderingRules.Parsing.RenderingRulesParser parser;
    
    public DefaultRenderingRulesLoader(global::Karta.RenderingRules.Parsing.RenderingRulesParser parser) : 
    		base() {
      
      this.parser = parser;
    }
    
    public ParsingResult<IRenderingRuleset> LoadAndParseRules(string fileName) {
      if (!Path.IsPathRooted(fileName)) {
        throw new System.ArgumentException("Rules file name should always be rooted", "fileName");
      }
      string ruleText = null;
      var retryCount = 5;
      var retriedCount = 0;
      while(true) {
        try {
          ruleText = File.ReadAllText(fileName);
          var rulesFolder = Path.GetDirectoryName(fileName);
          this.parser.Initialize(rulesFolder);
          var parseRes = this.parser.Parse(ruleText);
          parseRes.ParsedText = ruleText;
          return parseRes;
        } catch(System.IO.IOException ex) {
          if (ex.GetIOErrorCode() != 32 || retriedCount >= retryCount) {
            throw;
          }
        }
        System.Threading.Thread.Sleep(TimeSpan.FromMilliseconds(250));
        retriedCount++;
      }
      
    }
  }
}
