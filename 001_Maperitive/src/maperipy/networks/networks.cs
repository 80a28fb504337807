namespace maperipy.networks {
    using System;
    using System.Collections.Generic;
    using System.CodeDom.Compiler;
    using Microsoft.Scripting.Runtime;
    using Brejc.Geometry;
    using BoundingBox = maperipy.BoundingBox;
    using Brejc.Cartography.AutoLabelPlacement;
    using QuikGraph;
    using Wintellect.PowerCollections;
    using IronPython.Runtime;
    using List = IronPython.Runtime.PythonList;
    using System.Linq;

    [GeneratedCode("python", "1.0")]
    public class Network : Geometry {

        private int _srid;
        private Dictionary<long, NetworkNode> _nodes = new Dictionary<long,NetworkNode>();
        private UndirectedGraph<long, NetworkEdge> graph = new UndirectedGraph<long,NetworkEdge>();
        private Dictionary<long, NetworkEdge> innerNodes = new Dictionary<long,NetworkEdge>();
        private HashSet<int> layersUsed = new HashSet<int>();
        private Attributes _attr = new AttributesDictionary();

        public Network(int srid) {
            this._srid = srid;
        }
        
        public Attributes attr {
            get {
                return _attr;
            }
        }
        
        public BoundingBox bounding_box {
            get {
                BoundingBox ret = new BoundingBox(srid);
                foreach (var node in _nodes.Values) {
                    ret.extend_with(node.bounding_box);
                }
                return ret;
            }
        }
        
        public string geom_type {
            get {
                return "Network";
            }
        }
        
        public int srid {
            get {
                return _srid;
            }
        }
        
        public IEnumerable<NetworkNode> all_nodes {
            get {
                return _nodes.Values;
            }
        }
        
        public IEnumerable<long> graph_nodes {
            get {
                return graph.Vertices;
            }
        }
        
        public IEnumerable<NetworkEdge> edges {
            get {
                return graph.Edges;
            }
        }
        
        public IEnumerable<int> layers {
            get {
                return layersUsed.AsQueryable().OrderBy(x => x);
            }
        }

        [CLSCompliant(false)]
        public void construct(List paths, Func<long, NetworkNode> node_factory) {
            innerNodes.Clear();
            _nodes.Clear();
            graph.Clear();
            layersUsed.Clear();

            foreach (NetworkPath path in paths) {
                AddPath(path, node_factory);
            }

            innerNodes.Clear();
        }
              
        [CLSCompliant(false)]
        public IEnumerable<NetworkEdge> find_edges(Func<NetworkEdge, bool> edge_filter) {
            return graph.Edges.AsQueryable().Where(e => edge_filter(e));
        }

        public BoundingBox get_nodes_bbox(System.Collections.IEnumerable nodes) {
            BoundingBox bbox = new BoundingBox(srid);
            foreach (long node in nodes.Cast<object>().Select(x => Convert.ToInt64(x))) {
                NetworkNode actual_node = _nodes[node];
                bbox.bounding_box.extend_with(actual_node);
            }
            return bbox;
        }
        
        public IEnumerable<NetworkEdge> list_connecting_edges(long node_id) {
            return graph.AdjacentEdges(node_id);
        }

        public NetworkNode node(long node_id) {
            return _nodes[node_id];
        }

        public int node_degree(long node) {
            return graph.AdjacentDegree(node);
        }
        
        private void AddPath(NetworkPath path, Func<long, NetworkNode> nodeFactory) {
            IList<long> nodesWithValues = AddAllPresentNodes(path, nodeFactory);

            if (nodesWithValues.Count < 2) {
                return;
            }

            layersUsed.Add(path.layer);

            long firstNode = nodesWithValues[0];
            if (innerNodes.ContainsKey(firstNode)) {
                SplitExistingEdgeAlongNode(innerNodes[firstNode], firstNode);
            }

            long lastNode = nodesWithValues[nodesWithValues.Count - 1];
            if (innerNodes.ContainsKey(lastNode)) {
                SplitExistingEdgeAlongNode(innerNodes[lastNode], lastNode);
            }

            int startIndex = 0;
            
            HashSet<long> visitedNodes = new HashSet<long>();
            visitedNodes.Add(firstNode);
            visitedNodes.Add(lastNode);

            for (int i = 1; i < nodesWithValues.Count; i++) {
                long currentNode = nodesWithValues[i];

                if (i == nodesWithValues.Count - 1
                    || graph.ContainsVertex(currentNode)
                    || innerNodes.ContainsKey(currentNode) 
                    || visitedNodes.Contains(currentNode)) {
                    if (innerNodes.ContainsKey(currentNode)) {
                        SplitExistingEdgeAlongNode(innerNodes[currentNode], currentNode);
                    }
                    ExtractEdgeFromPathAndAddItToGraph(nodesWithValues, path.layer, path.attr, startIndex, i);
                    startIndex = i;
                }

                visitedNodes.Add(currentNode);
            }
        }
        
        private void SplitExistingEdgeAlongNode(NetworkEdge edgeToSplit, long nodeId) {
            int indexOfNode = edgeToSplit.nodes.IndexOf(nodeId);

            NetworkEdge[] splits = edgeToSplit.SplitAlongNode(indexOfNode);

            ReplaceEdgeWithSplits(edgeToSplit, splits);
        }
        
        private void ReplaceEdgeWithSplits(NetworkEdge existingEdge, IEnumerable<NetworkEdge> splits) {
            graph.RemoveEdge(existingEdge);

            foreach (NetworkEdge split in splits) {
                AddEdgeToGraph(split);
                innerNodes.Remove(split.Target);
                UpdateInnerNodesInfoForEdge(split);
            }
        }
        
        private void UpdateInnerNodesInfoForEdge(NetworkEdge edge) {
            for (int i = 1; i < edge.nodes.Count - 1; i++) {
                innerNodes[edge.nodes[i]] = edge;
            }
        }

        private void ExtractEdgeFromPathAndAddItToGraph(IList<long> nodes, int layer, Attributes attr, int startIndex, int endIndex) {
            var nodesForEdge = new List<long>();
            for (int i = startIndex; i <= endIndex; i++) {
                nodesForEdge.Add(nodes[i]);
            }

            var edge = new NetworkEdge(nodesForEdge, layer, attr);
            innerNodes.Remove(edge.Source);
            innerNodes.Remove(edge.Target);
            for (int i = 1; i < edge.nodes.Count - 1; i++) {
                long arcNode = edge.nodes[i];
                innerNodes.Add(arcNode, edge);
            }
            AddEdgeToGraph(edge);
        }
        
        private IList<long> AddAllPresentNodes(NetworkPath path, Func<long, NetworkNode> nodeFactory) {
            List<long> usedNodes = new List<long>();
            var nodes = path.nodes.Select(x => Convert.ToInt64(x));
            foreach (long node in nodes) {
                if (CreateNodeIfMissing(node, nodeFactory)) {
                    usedNodes.Add(node);
                }
            }
            return usedNodes;
        }

        private void AddEdgeToGraph(NetworkEdge edge) {
            AddNodeToGraph(edge.nodes[0]);
            AddNodeToGraph(edge.nodes[edge.nodes.Count - 1]);
            graph.AddEdge(edge);
        }
        
        private bool CreateNodeIfMissing(long node_id, Func<long, NetworkNode> nodeFactory) {
            if (_nodes.ContainsKey(node_id)) {
                return true;
            }
            
            NetworkNode node = nodeFactory(node_id);
            if (node == null) {
                return false;
            }
            
            _nodes.Add(node_id, node);
            return true;
        }
        
        private void AddNodeToGraph(long node_id) {
            graph.AddVertex(node_id);
        }
    }
    
    [GeneratedCode("python", "1.0")]
    [CLSCompliant(false)]
    public class NetworkEdge : IEdge<long> {
        
        private List<long> _nodes;
        private readonly int _layer;
        private BoundingBox bbox;
        private Attributes _attr = new AttributesDictionary();

        public NetworkEdge(System.Collections.IEnumerable nodes, int layer, Attributes attr) {
            _nodes = new List<long>(nodes.Cast<object>().Select(x => Convert.ToInt64(x)));
            PythonHelper.Assert(_nodes.Count >= 2, "The edge has to have at least 2 nodes.");
            _layer = layer;
            _attr = attr;
        }
        
        public NetworkEdge(NetworkPath path) {
            _nodes = new List<long>(path.nodes.Select(x => Convert.ToInt64(x)));
            PythonHelper.Assert(_nodes.Count >= 2, "The edge has to have at least 2 nodes.");
            _layer = path.layer;
            _attr = path.attr;
        }
        
        public Attributes attr {
            get {
                return _attr;
            }
        }

        public IList<long> nodes {
            get {
                return _nodes;
            }
        }
        
        public long start_node {
            get {
                return _nodes[0];
            }
        }
        
        public long end_node {
            get {
                return _nodes[_nodes.Count - 1];
            }
        }
        
        public int layer {
            get {
                return _layer;
            }
        }

        /// <summary>
        /// Source node of the edge (used by QuikGraph).
        /// </summary>
        public long Source {
            get {
                return _nodes[0];
            }
        }
        
        /// <summary>
        /// Target node of the edge (used by QuikGraph).
        /// </summary>
        public long Target {
            get {
                return _nodes[_nodes.Count - 1];
            }
        }
        
        public BoundingBox get_bounding_box(Network network) {
            if (bbox == null) {
                bbox = network.get_nodes_bbox(_nodes);
            }
            return bbox;
        }
        
        public NetworkEdge[] SplitAlongNode(int nodeIndex) {
            if (nodeIndex < 1 || nodeIndex >= _nodes.Count - 1) {
                throw new ArgumentOutOfRangeException("nodeIndex");
            }
            
            return new NetworkEdge[] {
                new NetworkEdge(_nodes.GetRange(0, nodeIndex + 1), _layer, _attr),
                new NetworkEdge(_nodes.GetRange(nodeIndex, _nodes.Count - nodeIndex), _layer, _attr)
            };
        }
    }
    
    [GeneratedCode("python", "1.0")]
    public class NetworkEdgeLabelSymbol : Symbol {

        private Network _network;
        
        [CLSCompliant(false)]
        public NetworkEdgeLabelSymbol(Network network)
                : base(network.srid) {
            _network = network;
            paint_cycle = 801;
        }
        
        [CLSCompliant(false)]
        public NetworkEdgeLabelSymbol(string name, Network network)
                : base(name, network.srid) {
            _network = network;
            paint_cycle = 801;
        }

        public override BoundingBox bounding_box {
            get {
                return _network.bounding_box;
            }
        }
        
        public override Symbol clone_for_rendering() {
            return this;
        }

        public override void paint(PaintingContext context) {
            context.get_projection(srid);
        }
        
        public override void collect_labels(LabelPlacementProblem labels, PaintingContext context) {
        }
        
        public override void paint_labels(LabelPlacementSolution labels, PaintingContext context) {
        }

        public override void register_painting_slots(PaintingSlots paintingSlots) {
        }
    }
    
    [GeneratedCode("python", "1.0")]
    public class NetworkNode : Point {
        
        private readonly long _node_id;
        
        public NetworkNode(long node_id, double x, double y)
                : base(x, y) {
            _node_id = node_id;
        }
        
        public long node_id {
            get {
                return _node_id;
            }
        }
    }
    
    [GeneratedCode("python", "1.0")]
    public class NetworkProjection {
        private readonly Network _network;
        private UndirectedGraph<long, NetworkProjectionEdge> graph = new UndirectedGraph<long,NetworkProjectionEdge>();
        private MultiDictionary<int, NetworkProjectionEdge> edgesByColors = new MultiDictionary<int,NetworkProjectionEdge>(true);

        public NetworkProjection(Network network) {
            _network = network;
        }
        
        public Network network {
            get {
                return _network;
            }
        }
        
        [CLSCompliant(false)]
        public void add_edge(NetworkEdge edge, int edge_color) {
            var projectionEdge = new NetworkProjectionEdge(edge, edge_color);
            graph.AddVerticesAndEdge(projectionEdge);
            edgesByColors.Add(edge_color, projectionEdge);
        }
        
        public IEnumerable<NetworkProjectionEdge> find_edges_with_color(int color) {
            return edgesByColors[color];
        }
        
        public bool has_higher_layer_edge(long node, int layer) {
            foreach (NetworkProjectionEdge edge in graph.AdjacentEdges(node)) {
                if (edge.original_edge.layer > layer) {
                    return true;
                }
            }
            return false;
        }
        
        public bool is_node_multilayered(long node) {
            int? layer = null;
            foreach (NetworkProjectionEdge edge in graph.AdjacentEdges(node)) {
                int edgeLayer = edge.original_edge.layer;
                if (layer == null) {
                    layer = edgeLayer;
                } else if (layer.Value != edgeLayer) {
                    return true;
                }
            }
            return false;
        }
        
        public int node_degree(long node) {
            return graph.AdjacentDegree(node);
        }
    }
    
    [GeneratedCode("python", "1.0")]
    public class NetworkProjectionEdge : IEdge<long> {
        private readonly NetworkEdge originalEdge;
        private readonly int edgeColor;
        
        [CLSCompliant(false)]
        public NetworkProjectionEdge(NetworkEdge original_edge, int edge_color) {
            this.originalEdge = original_edge;
            this.edgeColor = edge_color;
        }
        
        [CLSCompliant(false)]
        public NetworkEdge original_edge {
            get {
                return originalEdge;
            }
        }
        
        public int edge_color {
            get {
                return edgeColor;
            }
        }

        public long Source {
            get {
                return originalEdge.Source;
            }
        }
        
        public long Target {
            get {
                return originalEdge.Target;
            }
        }
    }
    
    [GeneratedCode("python", "1.0")]
    public class NetworkSymbol : Symbol {

        private Network _network;
        private Func<PaintingContext, MapProjection, NetworkEdge, int> edgeFilter;
        private NetworkProjection networkProjection;
        private List<NetworkSymbolStyleGroup> styleGroups = new List<NetworkSymbolStyleGroup>();
        private int lastPaintEventId = -1;
        
        [CLSCompliant(false)]
        public NetworkSymbol(Network network)
                : base(network.srid) {
            _network = network;
            paint_cycle = 600;
        }
        
        [CLSCompliant(false)]
        public NetworkSymbol(string name, Network network)
                : base(name, network.srid) {
            _network = network;
            paint_cycle = 600;
        }
        
        [CLSCompliant(false)]
        public Func<PaintingContext, MapProjection, NetworkEdge, int> edge_filter {
            get {
                return edgeFilter;
            }
            set {
                edgeFilter = value;
            }
        }
        
        public override BoundingBox bounding_box {
            get {
                return _network.bounding_box;
            }
        }
        
        public void add_group(NetworkSymbolStyleGroup group) {
            styleGroups.Add(group);
        }

        public override Symbol clone_for_rendering() {
            return this;
        }

        public override void paint(PaintingContext context) {
            MapProjection proj = context.get_projection(srid);
            
            if (NeedsInitializationForThisPaintingRound(context)) {
                InitializeForPaintingRound(context, proj);
            }
            
            int slotOrderId = context.slot_order_id;
            NetworkSymbolStyleGroup styleGroup = styleGroups[slotOrderId];
            bool paintComponents = true;
            
            Func<NetworkSymbolStyleGroup, PaintingContext, bool> beforePaint = styleGroup.before_paint;
            if (beforePaint != null) {
                paintComponents = beforePaint(styleGroup, context);
            }
            
            if (paintComponents) {
                styleGroup.paint(context, proj, networkProjection);
            }
        }
        
        private bool NeedsInitializationForThisPaintingRound(PaintingContext context) {
            return context.paint_event_id != lastPaintEventId;
        }
        
        private void InitializeForPaintingRound(PaintingContext context, MapProjection proj) {
            ConstructNetworkProjection(context, proj);
            lastPaintEventId = context.paint_event_id;
        }
        
        private void ConstructNetworkProjection(PaintingContext context, MapProjection proj) {
            networkProjection = new NetworkProjection(_network);
            foreach (NetworkEdge edge in _network.edges) {
                if (proj.is_visible(edge.get_bounding_box(_network))) {
                    int edge_color = edgeFilter(context, proj, edge);
                    if (edge_color != -1) {
                        networkProjection.add_edge(edge, edge_color);
                    }
                }
            }
        }

        public override void collect_labels(LabelPlacementProblem labels, PaintingContext context) {
        }
        
        public override void paint_labels(LabelPlacementSolution labels, PaintingContext context) {
        }

        public override void register_painting_slots(PaintingSlots paintingSlots) {
            foreach (int layer in _network.layers) {
                for (int i = 0; i < styleGroups.Count; i++) {
                   paintingSlots.add_slot(this, paint_cycle, layer, true, i);
                   paintingSlots.add_slot(this, paint_cycle, layer, false, i);
                }
            }
        }
    }
    
    [GeneratedCode("python", "1.0")]
    public class NetworkSymbolStyleGroup {
        
        private PaintStyle _style = new PaintStyle();
        private PaintStyle _border_style = new PaintStyle();
        private PaintStyle _center_style = new PaintStyle();
        
        public NetworkSymbolStyleGroup() {
            _style.pen_color = new Color("black");
            _style.pen_width = 2f;
        }

        public Func<NetworkSymbolStyleGroup, PaintingContext, bool> before_paint { get; set; }
        
        [CLSCompliant(false)]
        public Action<NetworkEdge, PaintingContext, MapProjection, PaintStyle> edge_style_override { get; set; }
        
        public PaintStyle style {
            get {
                return _style;
            }
            set {
                _style = value;
            }
        }
        
        public PaintStyle border_style {
            get {
                return _border_style;
            }
            set {
                _border_style = value;
            }
        }

        public PaintStyle center_style {
            get {
                return _center_style;
            }
            set {
                _center_style = value;
            }
        }

        public bool curved { get; set; }
        public bool draw_border { get; set; }
        public bool draw_center { get; set; }
        
        public void paint(PaintingContext context, MapProjection proj, NetworkProjection networkProjection) {
            
            if (context.slot_preparation_phase && !draw_border) {
                return;
            }
            
            if (context.slot_preparation_phase) {
                context.set_style(_border_style);
                PaintEdges(context, proj, networkProjection, _border_style);
            } else {
                context.set_style(_style);
                PaintEdges(context, proj, networkProjection, _style);
                if (draw_center) {
                    context.set_style(_center_style);
                    PaintEdges(context, proj, networkProjection, _center_style);
                }
            }
        }

        private void PaintEdges(PaintingContext context, MapProjection proj, NetworkProjection networkProjection, PaintStyle style_to_use) {
            int slotLayer = context.slot_layer;
            bool isPrep = context.slot_preparation_phase;
            foreach (NetworkProjectionEdge projectionEdge in networkProjection.find_edges_with_color(context.slot_order_id)) {
                NetworkEdge edge = projectionEdge.original_edge;
                if (edge.layer == slotLayer) {
                    if (!context.high_speed) {
                        //// calculate line caps
                        bool startHasDegreeOne = (networkProjection.node_degree(edge.start_node) == 1);
                        bool endHasDegreeOne = (networkProjection.node_degree(edge.end_node) == 1);
                        
                        if (isPrep) {
                            int edgeLayer = edge.layer;
                            
                            if (startHasDegreeOne) {
                                style_to_use.line_start_cap = LineCap.SQUARE;
                            } else {
                                if (!networkProjection.is_node_multilayered(edge.start_node)) {
                                    style_to_use.line_start_cap = LineCap.ROUND;
                                } else if (networkProjection.has_higher_layer_edge(edge.start_node, edgeLayer)) {
                                    style_to_use.line_start_cap = LineCap.ROUND;
                                } else {
                                    style_to_use.line_start_cap = LineCap.NONE;
                                }
                            }
                            
                            if (endHasDegreeOne) {
                                style_to_use.line_end_cap = LineCap.SQUARE;
                            } else {
                                if (!networkProjection.is_node_multilayered(edge.end_node)) {
                                    style_to_use.line_end_cap = LineCap.ROUND;
                                } else if (networkProjection.has_higher_layer_edge(edge.end_node, edgeLayer)) {
                                    style_to_use.line_end_cap = LineCap.ROUND;
                                } else {
                                    style_to_use.line_end_cap = LineCap.NONE;
                                }
                            }
                        } else {
                            style_to_use.line_start_cap = startHasDegreeOne ? LineCap.SQUARE : LineCap.ROUND;
                            style_to_use.line_end_cap = endHasDegreeOne ? LineCap.SQUARE : LineCap.ROUND;
                        }
                        //// end of line caps calculation
                        
                        if (edge_style_override != null) {
                            edge_style_override(edge, context, proj, style_to_use);
                        }
                        if (style_to_use.is_dirty) {
                            context.update_style(style_to_use);
                        }
                    }
                    PaintEdge(context, proj, networkProjection, edge);
                }
            }
        }

        private static void PaintEdge(PaintingContext context, MapProjection proj, NetworkProjection networkProjection, NetworkEdge edge) {
            List<Point> points = new List<Point>(edge.nodes.Count);
            foreach (long nodeId in edge.nodes) {
                NetworkNode node = networkProjection.network.node(nodeId);
                points.Add(node);
            }
            
            context.draw_line_string(proj.project(points));
        }
        
    }
    
    [GeneratedCode("python", "1.0")]
    public class SimpleNetworkPath : NetworkPath {
        
        private readonly List _nodes;
        private readonly int _layer;
        private readonly Attributes _attr;
        
        [CLSCompliant(false)]
        public SimpleNetworkPath(List nodes, int layer, Attributes attr) {
            _nodes = nodes;
            _layer = layer;
            _attr = attr;
        }
        
        /// <summary>Number of nodes on this path.</summary>
        public int nodes_count {
            get {
                return nodes.Count;
            }
        }
        
        /// <summary>IronPython list of node identifiers.</summary>
        [CLSCompliant(false)]
        public List nodes {
            get {
                return _nodes;
            }
        }
        
        /// <summary>Layer of the path.</summary>
        public int layer {
            get {
                return _layer;
            }
        }
        
        /// <summary>Path attributes.</summary>
        public Attributes attr {
            get {
                return _attr;
            }
        }
    }
}
