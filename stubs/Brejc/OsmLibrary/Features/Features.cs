// Stand-in for the missing Brejc.OsmLibrary library: features found by queries (points, polylines, polygons),
// the query executor over an in-memory OSM store and the browsable query results.
using System;
using System.Collections.Generic;
using System.Linq;
using Brejc.Geometry;
using Brejc.OsmLibrary.Specifications;

namespace Brejc.OsmLibrary.Features
{
    public interface IQueryable
    {
        IFeatureQueryExecutor FeatureQueryExecutor { get; }
    }

    public interface IFeatureQueryExecutor
    {
        /// <summary>
        /// Finds the objects matching the query; null when none match.
        /// </summary>
        IFeature FindFeature(FeatureQuery query, ISpatialConditionEvaluationContext context);
    }

    public class FeatureReference
    {
        public FeatureReference(ISpatialSpecification specification)
        {
            this.Specification = specification;
        }

        public ISpatialSpecification Specification { get; private set; }
    }

    public class FeatureQuery
    {
        public FeatureQuery(FeatureReference featureReference)
        {
            this.FeatureReference = featureReference;
        }

        public FeatureReference FeatureReference { get; private set; }

        public IGeometryBounds QueryArea { get; set; }
    }

    public class FeatureElementInfo
    {
        private readonly Dictionary<string, object> properties = new Dictionary<string, object>();

        public FeatureElementInfo(OsmObjectBase osmObject)
        {
            this.OsmObject = osmObject;
        }

        public OsmObjectBase OsmObject { get; private set; }

        public string FeatureType
        {
            get { return this.OsmObject.ReferenceType.ToString().ToLowerInvariant(); }
        }

        public long Id
        {
            get { return this.OsmObject.ObjectId; }
        }

        public IDictionary<string, object> Properties
        {
            get { return this.properties; }
        }

        public IEnumerable<Tag> EnumerateTagsSorted()
        {
            return this.OsmObject.Tags.OrderBy(t => t.Key, StringComparer.Ordinal);
        }
    }

    public interface IFeatureElement
    {
        FeatureElementInfo ElementInfo { get; }

        Bounds2 Bounds { get; }
    }

    public interface IFeaturePointElement : IFeatureElement
    {
        IPointD2 Point { get; }
    }

    public interface IFeaturePolylineElement : IFeatureElement
    {
        IPointD2List Points { get; }
    }

    public interface IFeaturePolygonElement : IFeatureElement
    {
        IPointD2List Points { get; }
    }

    public interface IFeature
    {
        IList<IFeaturePointElement> Points { get; }

        IList<IFeaturePolylineElement> Polylines { get; }

        IList<IFeaturePolygonElement> Polygons { get; }

        bool IsEmpty { get; }

        Bounds2 Bounds { get; }

        IEnumerable<IFeatureElement> EnumerateElements();

        /// <summary>
        /// Gets the polylines passing the filter, joining end to end those the merge predicate allows
        /// (reversing a polyline when allowReversal is set).
        /// </summary>
        IList<IFeaturePolylineElement> GetPolylines(Func<IFeaturePolylineElement, bool> filter, Func<IFeaturePolylineElement, IFeaturePolylineElement, bool> canMerge, bool allowReversal);

        IFeature Merge(IFeature other);
    }

    public class FeatureElement : IFeatureElement
    {
        public FeatureElement(FeatureElementInfo elementInfo, IPointD2List points)
        {
            this.ElementInfo = elementInfo;
            this.Points = points;
        }

        public FeatureElementInfo ElementInfo { get; private set; }

        public IPointD2List Points { get; private set; }

        public Bounds2 Bounds
        {
            get
            {
                Bounds2 bounds = new Bounds2();
                this.Points.ForEachPoint((x, y) => bounds.ExtendToCover(x, y));
                return bounds;
            }
        }
    }

    public class FeaturePointElement : FeatureElement, IFeaturePointElement
    {
        public FeaturePointElement(FeatureElementInfo elementInfo, IPointD2List points)
            : base(elementInfo, points)
        {
        }

        public IPointD2 Point
        {
            get { return this.Points[0]; }
        }
    }

    public class FeaturePolylineElement : FeatureElement, IFeaturePolylineElement
    {
        public FeaturePolylineElement(FeatureElementInfo elementInfo, IPointD2List points)
            : base(elementInfo, points)
        {
        }
    }

    public class FeaturePolygonElement : FeatureElement, IFeaturePolygonElement
    {
        public FeaturePolygonElement(FeatureElementInfo elementInfo, IPointD2List points)
            : base(elementInfo, points)
        {
        }
    }

    public class Feature : IFeature
    {
        private readonly List<IFeaturePointElement> points = new List<IFeaturePointElement>();
        private readonly List<IFeaturePolylineElement> polylines = new List<IFeaturePolylineElement>();
        private readonly List<IFeaturePolygonElement> polygons = new List<IFeaturePolygonElement>();

        public IList<IFeaturePointElement> Points
        {
            get { return this.points; }
        }

        public IList<IFeaturePolylineElement> Polylines
        {
            get { return this.polylines; }
        }

        public IList<IFeaturePolygonElement> Polygons
        {
            get { return this.polygons; }
        }

        public bool IsEmpty
        {
            get { return this.points.Count + this.polylines.Count + this.polygons.Count == 0; }
        }

        public Bounds2 Bounds
        {
            get
            {
                Bounds2 bounds = new Bounds2();
                foreach (IFeatureElement element in this.EnumerateElements())
                {
                    bounds.ExtendWith(element.Bounds);
                }

                return bounds;
            }
        }

        public IEnumerable<IFeatureElement> EnumerateElements()
        {
            return this.points.Cast<IFeatureElement>().Concat(this.polylines).Concat(this.polygons);
        }

        public IList<IFeaturePolylineElement> GetPolylines(Func<IFeaturePolylineElement, bool> filter, Func<IFeaturePolylineElement, IFeaturePolylineElement, bool> canMerge, bool allowReversal)
        {
            List<IFeaturePolylineElement> result = new List<IFeaturePolylineElement>();
            foreach (IFeaturePolylineElement polyline in this.polylines.Where(filter))
            {
                IFeaturePolylineElement current = polyline;
                bool merged = true;
                while (merged)
                {
                    merged = false;
                    for (int i = 0; i < result.Count; i++)
                    {
                        IFeaturePolylineElement joined = Join(result[i], current, allowReversal);
                        if (joined != null && canMerge(result[i], current))
                        {
                            result.RemoveAt(i);
                            current = joined;
                            merged = true;
                            break;
                        }
                    }
                }

                result.Add(current);
            }

            return result;
        }

        public IFeature Merge(IFeature other)
        {
            Feature result = new Feature();
            foreach (IFeature feature in new[] { this, other })
            {
                result.points.AddRange(feature.Points);
                result.polylines.AddRange(feature.Polylines);
                result.polygons.AddRange(feature.Polygons);
            }

            return result;
        }

        private static IFeaturePolylineElement Join(IFeaturePolylineElement a, IFeaturePolylineElement b, bool allowReversal)
        {
            List<IPointD2> pa = a.Points.ToList();
            List<IPointD2> pb = b.Points.ToList();
            Func<IPointD2, IPointD2, bool> same = (p, q) => p.X == q.X && p.Y == q.Y;
            List<IPointD2> joined = null;
            if (same(pa[pa.Count - 1], pb[0]))
            {
                joined = pa.Concat(pb.Skip(1)).ToList();
            }
            else if (same(pb[pb.Count - 1], pa[0]))
            {
                joined = pb.Concat(pa.Skip(1)).ToList();
            }
            else if (allowReversal && same(pa[pa.Count - 1], pb[pb.Count - 1]))
            {
                joined = pa.Concat(Enumerable.Reverse(pb).Skip(1)).ToList();
            }
            else if (allowReversal && same(pa[0], pb[0]))
            {
                joined = Enumerable.Reverse(pa).Concat(pb.Skip(1)).ToList();
            }

            if (joined == null)
            {
                return null;
            }

            PointD2List list = new PointD2List(joined.Count);
            joined.ForEach(p => list.AddPoint(p));
            return new FeaturePolylineElement(a.ElementInfo, list);
        }
    }

    /// <summary>
    /// Runs queries over an in-memory OSM store: matching nodes give points, matching ways polylines
    /// (closed area ways polygons), matching relations the geometry of their member ways.
    /// </summary>
    public class InMemoryOsmFeatureQueryExecutor : IFeatureQueryExecutor
    {
        private readonly IInMemoryOsmDataSource osmData;

        public InMemoryOsmFeatureQueryExecutor(IInMemoryOsmDataSource osmData)
        {
            this.osmData = osmData;
        }

        public IFeature FindFeature(FeatureQuery query, ISpatialConditionEvaluationContext context)
        {
            ISpatialSpecification spec = query.FeatureReference.Specification;
            Bounds2 area = query.QueryArea == null ? null : Wgs84.ToWgs84(query.QueryArea.BoundingRectangle);
            Feature feature = new Feature();
            foreach (OsmNode node in this.osmData.Nodes.Where(n => n.IsTagged && spec.IsSatisfiedBy(n)))
            {
                PointD2List points = new PointD2List(1);
                points.AddPoint(node.X, node.Y);
                AddIfInArea(feature.Points, new FeaturePointElement(new FeatureElementInfo(node), points), area);
            }

            foreach (OsmWay way in this.osmData.Ways.Where(w => spec.IsSatisfiedBy(w)))
            {
                this.AddWay(feature, way, new FeatureElementInfo(way), IsArea(way), area);
            }

            foreach (OsmRelation relation in this.osmData.Relations.Where(r => r.IsTagged && spec.IsSatisfiedBy(r)))
            {
                bool isArea = relation.HasTag("type", "multipolygon") || relation.HasTag("type", "boundary");
                foreach (OsmRelationMember member in relation.Members)
                {
                    if (member.MemberReference.ReferenceType == OsmReferenceType.Way && this.osmData.HasWay(member.MemberReference.ReferenceId))
                    {
                        OsmWay way = this.osmData.GetWay(member.MemberReference.ReferenceId);
                        this.AddWay(feature, way, new FeatureElementInfo(relation), isArea && way.IsClosed, area);
                    }
                }
            }

            return feature.IsEmpty ? null : feature;
        }

        private static bool IsArea(OsmWay way)
        {
            if (!way.IsClosed || way.HasTag("area", "no"))
            {
                return false;
            }

            return way.HasTag("area", "yes") || !(way.HasTag("highway") || way.HasTag("barrier") || way.HasTag("natural", "coastline"));
        }

        private static void AddIfInArea<T>(IList<T> list, T element, Bounds2 area)
            where T : IFeatureElement
        {
            if (area == null || area.Intersects(element.Bounds))
            {
                list.Add(element);
            }
        }

        private void AddWay(Feature feature, OsmWay way, FeatureElementInfo info, bool isArea, Bounds2 area)
        {
            PointD2List points = new PointD2List(way.NodesCount);
            foreach (long nodeId in way.Nodes)
            {
                if (this.osmData.HasNode(nodeId))
                {
                    OsmNode node = this.osmData.GetNode(nodeId);
                    points.AddPoint(node.X, node.Y);
                }
            }

            if (points.PointsCount < 2)
            {
                return;
            }

            if (isArea)
            {
                AddIfInArea<IFeaturePolygonElement>(feature.Polygons, new FeaturePolygonElement(info, points), area);
            }
            else
            {
                info.Properties["length"] = Wgs84.Length(points);
                AddIfInArea<IFeaturePolylineElement>(feature.Polylines, new FeaturePolylineElement(info, points), area);
            }
        }
    }

    public class FeatureQueryResults
    {
        private readonly IFeature feature;
        private readonly List<IFeatureElement> elements;
        private int focusIndex = -1;

        public FeatureQueryResults(IFeature feature)
        {
            this.feature = feature;
            this.elements = feature.EnumerateElements().ToList();
        }

        public IFeature Feature
        {
            get { return this.feature; }
        }

        public IList<IFeatureElement> FeatureElements
        {
            get { return this.elements; }
        }

        public bool HasFocusOnElement
        {
            get { return this.focusIndex >= 0; }
        }

        public IFeatureElement ElementInFocus
        {
            get { return this.HasFocusOnElement ? this.elements[this.focusIndex] : null; }
        }

        /// <summary>
        /// Moves the focus to the next element; null (and no move) at the end of the list.
        /// </summary>
        public IFeatureElement MoveNext()
        {
            if (this.focusIndex + 1 >= this.elements.Count)
            {
                return null;
            }

            this.focusIndex++;
            return this.ElementInFocus;
        }

        public IFeatureElement MovePrev()
        {
            if (this.focusIndex <= 0)
            {
                return null;
            }

            this.focusIndex--;
            return this.ElementInFocus;
        }
    }
}
