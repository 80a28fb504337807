// Stand-in for the missing Brejc.OsmLibrary library: the OSM processing chain (load from memory, cut to bounds, save).
using System;
using System.Collections.Generic;
using Brejc.Common.Misc;
using Brejc.Geometry;

namespace Brejc.OsmLibrary.OsmProcessing
{
    public interface IOsmDataProcessor
    {
        IInMemoryOsmDataSource Process(IInMemoryOsmDataSource input);
    }

    public interface IOsmDataProcessorFactory : IFactory
    {
        T GetLoadFromMemoryOsmDataProcessor<T>(IInMemoryOsmDataSource source) where T : IOsmDataProcessor;

        T GetExtractBoundsOsmDataProcessor<T>(IGeometryBounds[] bounds) where T : IOsmDataProcessor;

        T GetSaveOsmDataProcessor<T>(string[] fileNames) where T : IOsmDataProcessor;
    }

    public class OsmDataProcessorFactory : IOsmDataProcessorFactory
    {
        public T GetLoadFromMemoryOsmDataProcessor<T>(IInMemoryOsmDataSource source) where T : IOsmDataProcessor
        {
            return (T)Activator.CreateInstance(typeof(T), source);
        }

        public T GetExtractBoundsOsmDataProcessor<T>(IGeometryBounds[] bounds) where T : IOsmDataProcessor
        {
            return (T)Activator.CreateInstance(typeof(T), new object[] { bounds });
        }

        public T GetSaveOsmDataProcessor<T>(string[] fileNames) where T : IOsmDataProcessor
        {
            return (T)Activator.CreateInstance(typeof(T), new object[] { fileNames });
        }

        public void Destroy(object component)
        {
        }
    }

    public class OsmProcessingChain : IDisposable
    {
        private readonly IOsmDataProcessorFactory factory;
        private readonly List<IOsmDataProcessor> processors = new List<IOsmDataProcessor>();

        public OsmProcessingChain(IOsmDataProcessorFactory factory)
        {
            this.factory = factory;
        }

        public OsmProcessingChain AddProcessor(IOsmDataProcessor processor)
        {
            this.processors.Add(processor);
            return this;
        }

        public void Run()
        {
            IInMemoryOsmDataSource data = null;
            foreach (IOsmDataProcessor processor in this.processors)
            {
                data = processor.Process(data);
            }
        }

        public void Dispose()
        {
            foreach (IOsmDataProcessor processor in this.processors)
            {
                this.factory.Destroy(processor);
            }

            this.processors.Clear();
        }
    }

    public class LoadFromMemoryOsmDataProcessor : IOsmDataProcessor
    {
        private readonly IInMemoryOsmDataSource source;

        public LoadFromMemoryOsmDataProcessor(IInMemoryOsmDataSource source)
        {
            this.source = source;
        }

        public IInMemoryOsmDataSource Process(IInMemoryOsmDataSource input)
        {
            return this.source;
        }
    }

    /// <summary>
    /// Keeps the nodes inside the bounds, the ways with at least one such node (with all their nodes)
    /// and the relations with at least one kept member.
    /// </summary>
    public class ExtractBoundsOsmDataProcessor : IOsmDataProcessor
    {
        private readonly IGeometryBounds[] bounds;

        public ExtractBoundsOsmDataProcessor(IGeometryBounds[] bounds)
        {
            this.bounds = bounds;
        }

        public IInMemoryOsmDataSource Process(IInMemoryOsmDataSource input)
        {
            List<Bounds2> wgs84Bounds = new List<Bounds2>();
            foreach (IGeometryBounds b in this.bounds)
            {
                wgs84Bounds.Add(Wgs84.ToWgs84(b.BoundingRectangle));
            }

            InMemoryOsmDatabase output = new InMemoryOsmDatabase();
            foreach (OsmNode node in input.Nodes)
            {
                if (wgs84Bounds.Exists(b => b.Contains(node.X, node.Y)))
                {
                    output.AddNode(node);
                }
            }

            foreach (OsmWay way in input.Ways)
            {
                if (way.Nodes.Count == 0 || !HasAny(way.Nodes, output.HasNode))
                {
                    continue;
                }

                output.AddWay(way);
                foreach (long nodeId in way.Nodes)
                {
                    if (!output.HasNode(nodeId) && input.HasNode(nodeId))
                    {
                        output.AddNode(input.GetNode(nodeId));
                    }
                }
            }

            foreach (OsmRelation relation in input.Relations)
            {
                foreach (OsmRelationMember member in relation.Members)
                {
                    long id = member.MemberReference.ReferenceId;
                    bool kept = member.MemberReference.ReferenceType == OsmReferenceType.Node ? output.HasNode(id)
                        : member.MemberReference.ReferenceType == OsmReferenceType.Way ? output.HasWay(id) : false;
                    if (kept)
                    {
                        output.AddRelation(relation);
                        break;
                    }
                }
            }

            foreach (Bounds2 b in wgs84Bounds)
            {
                output.AddBoundingBox(new OsmBoundingBox(b, null));
            }

            return output;
        }

        private static bool HasAny(IList<long> ids, Func<long, bool> predicate)
        {
            foreach (long id in ids)
            {
                if (predicate(id))
                {
                    return true;
                }
            }

            return false;
        }
    }

    public class SaveOsmDataProcessor : IOsmDataProcessor
    {
        private readonly string[] fileNames;

        public SaveOsmDataProcessor(string[] fileNames)
        {
            this.fileNames = fileNames;
        }

        public IInMemoryOsmDataSource Process(IInMemoryOsmDataSource input)
        {
            foreach (string fileName in this.fileNames)
            {
                new OsmXmlWriter().Write(fileName, null, input);
            }

            return input;
        }
    }
}
