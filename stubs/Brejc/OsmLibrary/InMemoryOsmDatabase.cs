// Stand-in for the missing Brejc.OsmLibrary library: the in-memory OSM store and its loading from OSM XML and PBF files.
using System;
using System.Collections.Generic;
using Brejc.Common.FileSystem;
using Brejc.Common.Tasks;
using Brejc.Geometry;

namespace Brejc.OsmLibrary
{
    public interface IInMemoryOsmDataSource
    {
        IEnumerable<OsmNode> Nodes { get; }

        IEnumerable<OsmWay> Ways { get; }

        IEnumerable<OsmRelation> Relations { get; }

        int NodesCount { get; }

        IEnumerable<OsmBoundingBox> BoundingBoxes { get; }

        /// <summary>
        /// Gets the notes and remarks the source sent with the data: (element name, text).
        /// </summary>
        IList<Tuple<string, string>> Notes { get; }

        void AddNode(OsmNode node);

        void AddWay(OsmWay way);

        void AddRelation(OsmRelation relation);

        void AddBoundingBox(OsmBoundingBox boundingBox);

        OsmNode GetNode(long nodeId);

        OsmWay GetWay(long wayId);

        OsmRelation GetRelation(long relationId);

        bool HasNode(long nodeId);

        bool HasWay(long wayId);

        bool HasRelation(long relationId);

        /// <summary>
        /// Calculates the bounds (WGS84) of all nodes; empty bounds if there are none.
        /// </summary>
        Bounds2 CalculateBounds();
    }

    public class InMemoryOsmDatabase : IInMemoryOsmDataSource
    {
        private readonly Dictionary<long, OsmNode> nodes = new Dictionary<long, OsmNode>();
        private readonly Dictionary<long, OsmWay> ways = new Dictionary<long, OsmWay>();
        private readonly Dictionary<long, OsmRelation> relations = new Dictionary<long, OsmRelation>();
        private readonly List<OsmBoundingBox> boundingBoxes = new List<OsmBoundingBox>();
        private readonly List<Tuple<string, string>> notes = new List<Tuple<string, string>>();

        public IEnumerable<OsmNode> Nodes
        {
            get { return this.nodes.Values; }
        }

        public IEnumerable<OsmWay> Ways
        {
            get { return this.ways.Values; }
        }

        public IEnumerable<OsmRelation> Relations
        {
            get { return this.relations.Values; }
        }

        public int NodesCount
        {
            get { return this.nodes.Count; }
        }

        public IEnumerable<OsmBoundingBox> BoundingBoxes
        {
            get { return this.boundingBoxes; }
        }

        public IList<Tuple<string, string>> Notes
        {
            get { return this.notes; }
        }

        public static InMemoryOsmDatabase FromXmlFile(string fileName, IFileSystem fileSystem, ITaskExecutionContext taskExecutionContext)
        {
            InMemoryOsmDatabase db = new InMemoryOsmDatabase();
            new OsmXmlReader { TaskExecutionContext = taskExecutionContext }.Read(fileName, fileSystem, db);
            return db;
        }

        public static InMemoryOsmDatabase FromPbfFile(string fileName, IFileSystem fileSystem, ITaskExecutionContext taskExecutionContext)
        {
            InMemoryOsmDatabase db = new InMemoryOsmDatabase();
            new OsmPbfReader { TaskExecutionContext = taskExecutionContext }.Read(fileName, fileSystem, db);
            return db;
        }

        public void AddNode(OsmNode node)
        {
            this.nodes[node.ObjectId] = node;
        }

        public void AddWay(OsmWay way)
        {
            this.ways[way.ObjectId] = way;
        }

        public void AddRelation(OsmRelation relation)
        {
            this.relations[relation.ObjectId] = relation;
        }

        public void AddBoundingBox(OsmBoundingBox boundingBox)
        {
            this.boundingBoxes.Add(boundingBox);
        }

        public OsmNode GetNode(long nodeId)
        {
            return this.nodes[nodeId];
        }

        public OsmWay GetWay(long wayId)
        {
            return this.ways[wayId];
        }

        public OsmRelation GetRelation(long relationId)
        {
            return this.relations[relationId];
        }

        public bool HasNode(long nodeId)
        {
            return this.nodes.ContainsKey(nodeId);
        }

        public bool HasWay(long wayId)
        {
            return this.ways.ContainsKey(wayId);
        }

        public bool HasRelation(long relationId)
        {
            return this.relations.ContainsKey(relationId);
        }

        public Bounds2 CalculateBounds()
        {
            Bounds2 bounds = new Bounds2();
            foreach (OsmNode node in this.nodes.Values)
            {
                bounds.ExtendToCover(node.X, node.Y);
            }

            return bounds;
        }
    }
}
