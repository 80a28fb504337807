// Stand-in for the missing Brejc.OsmLibrary library: OSM objects (nodes, ways, relations) and their tags.
using System;
using System.Collections.Generic;
using Brejc.Geometry;

namespace Brejc.OsmLibrary
{
    public struct Tag : IEquatable<Tag>
    {
        private readonly string key;
        private readonly string value;

        public Tag(string key, string value)
        {
            this.key = key;
            this.value = value;
        }

        public string Key
        {
            get { return this.key; }
        }

        public string Value
        {
            get { return this.value; }
        }

        public bool Equals(Tag other)
        {
            return this.key == other.key && this.value == other.value;
        }

        public override bool Equals(object obj)
        {
            return obj is Tag && this.Equals((Tag)obj);
        }

        public override int GetHashCode()
        {
            return ((this.key ?? string.Empty).GetHashCode() * 397) ^ (this.value ?? string.Empty).GetHashCode();
        }

        public override string ToString()
        {
            return this.key + "=" + this.value;
        }
    }

    public interface ITaggedFeature
    {
        Tag[] Tags { get; }
    }

    public enum OsmReferenceType
    {
        Node,
        Way,
        Relation,
    }

    public abstract class OsmObjectBase : ITaggedFeature
    {
        private static readonly Tag[] NoTags = new Tag[0];
        private readonly long objectId;
        private Tag[] tags = NoTags;

        protected OsmObjectBase(long objectId)
        {
            this.objectId = objectId;
        }

        public long ObjectId
        {
            get { return this.objectId; }
        }

        public abstract OsmReferenceType ReferenceType { get; }

        public Tag[] Tags
        {
            get { return this.tags; }
        }

        public bool IsTagged
        {
            get { return this.tags.Length > 0; }
        }

        public Tag GetTag(string key)
        {
            foreach (Tag tag in this.tags)
            {
                if (tag.Key == key)
                {
                    return tag;
                }
            }

            return new Tag(key, null);
        }

        public string GetTagValue(string key)
        {
            return this.GetTag(key).Value;
        }

        public bool HasTag(string key)
        {
            return Array.Exists(this.tags, t => t.Key == key);
        }

        public bool HasTag(string key, string value)
        {
            return Array.Exists(this.tags, t => t.Key == key && t.Value == value);
        }

        public void SetTag(string key, string value)
        {
            int index = Array.FindIndex(this.tags, t => t.Key == key);
            if (index >= 0)
            {
                this.tags[index] = new Tag(key, value);
                return;
            }

            Tag[] newTags = new Tag[this.tags.Length + 1];
            this.tags.CopyTo(newTags, 0);
            newTags[this.tags.Length] = new Tag(key, value);
            this.tags = newTags;
        }
    }

    public class OsmNode : OsmObjectBase
    {
        public OsmNode(long objectId, double x, double y)
            : base(objectId)
        {
            this.X = x;
            this.Y = y;
        }

        /// <summary>
        /// Gets or sets the longitude.
        /// </summary>
        public double X { get; set; }

        /// <summary>
        /// Gets or sets the latitude.
        /// </summary>
        public double Y { get; set; }

        public override OsmReferenceType ReferenceType
        {
            get { return OsmReferenceType.Node; }
        }
    }

    public class OsmWay : OsmObjectBase
    {
        private readonly List<long> nodes = new List<long>();

        public OsmWay(long objectId)
            : base(objectId)
        {
        }

        public IList<long> Nodes
        {
            get { return this.nodes; }
        }

        public int NodesCount
        {
            get { return this.nodes.Count; }
        }

        public bool IsClosed
        {
            get { return this.nodes.Count > 2 && this.nodes[0] == this.nodes[this.nodes.Count - 1]; }
        }

        public override OsmReferenceType ReferenceType
        {
            get { return OsmReferenceType.Way; }
        }
    }

    public struct OsmReference
    {
        private readonly OsmReferenceType referenceType;
        private readonly long referenceId;

        public OsmReference(OsmReferenceType referenceType, long referenceId)
        {
            this.referenceType = referenceType;
            this.referenceId = referenceId;
        }

        public OsmReferenceType ReferenceType
        {
            get { return this.referenceType; }
        }

        public long ReferenceId
        {
            get { return this.referenceId; }
        }
    }

    public class OsmRelationMember
    {
        public OsmRelationMember(OsmReferenceType referenceType, long referenceId, string role)
        {
            this.MemberReference = new OsmReference(referenceType, referenceId);
            this.Role = role;
        }

        public OsmReference MemberReference { get; private set; }

        public string Role { get; private set; }
    }

    public class OsmRelation : OsmObjectBase
    {
        private readonly List<OsmRelationMember> members = new List<OsmRelationMember>();

        public OsmRelation(long objectId)
            : base(objectId)
        {
        }

        public IList<OsmRelationMember> Members
        {
            get { return this.members; }
        }

        public override OsmReferenceType ReferenceType
        {
            get { return OsmReferenceType.Relation; }
        }

        public IEnumerable<OsmRelationMember> EnumerateMembers()
        {
            return this.members;
        }
    }

    public class OsmBoundingBox
    {
        public OsmBoundingBox(Bounds2 bounds, string origin)
        {
            this.Bounds = bounds;
            this.Origin = origin;
        }

        public Bounds2 Bounds { get; private set; }

        public string Origin { get; private set; }
    }
}
