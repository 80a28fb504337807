// Stand-in for the missing Brejc.OsmLibrary library: OSM PBF reading (protobuf decoding by protobuf-net, zlib blobs).
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.IO.Compression;
using Brejc.Geometry;
using ProtoBuf;

namespace Brejc.OsmLibrary
{
    public class OsmPbfReader : OsmReaderBase
    {
        public override void Read(Stream stream, IInMemoryOsmDataSource osmDatabase)
        {
            BlobHeader header;
            while ((header = Serializer.DeserializeWithLengthPrefix<BlobHeader>(stream, PrefixStyle.Fixed32BigEndian)) != null)
            {
                Blob blob = Serializer.Deserialize<Blob>(stream, length: header.DataSize);
                if (header.Type == "OSMHeader")
                {
                    HeaderBlock headerBlock = Unpack<HeaderBlock>(blob);
                    HeaderBBox bbox = headerBlock.BBox;
                    if (bbox != null)
                    {
                        Bounds2 bounds = new Bounds2(bbox.Left * 1e-9, bbox.Bottom * 1e-9, bbox.Right * 1e-9, bbox.Top * 1e-9);
                        osmDatabase.AddBoundingBox(new OsmBoundingBox(bounds, headerBlock.Source));
                    }
                }
                else if (header.Type == "OSMData")
                {
                    ReadPrimitiveBlock(Unpack<PrimitiveBlock>(blob), osmDatabase);
                    if (this.ShouldStop())
                    {
                        return;
                    }
                }
            }
        }

        private static T Unpack<T>(Blob blob)
        {
            if (blob.Raw != null)
            {
                return Serializer.Deserialize<T>(new MemoryStream(blob.Raw));
            }

            if (blob.ZlibData == null)
            {
                throw new NotSupportedException("Unsupported PBF blob compression.");
            }

            // Skip the 2-byte zlib header, the rest is a plain deflate stream.
            using (DeflateStream deflate = new DeflateStream(new MemoryStream(blob.ZlibData, 2, blob.ZlibData.Length - 2), CompressionMode.Decompress))
            {
                return Serializer.Deserialize<T>(deflate);
            }
        }

        private static void ReadPrimitiveBlock(PrimitiveBlock block, IInMemoryOsmDataSource osmDatabase)
        {
            List<string> strings = block.StringTable.Strings;
            Func<long, long, double> coord = (value, offset) => 1e-9 * (offset + (block.Granularity * value));
            foreach (PrimitiveGroup group in block.Groups)
            {
                foreach (Node pbfNode in group.Nodes)
                {
                    OsmNode node = new OsmNode(pbfNode.Id, coord(pbfNode.Lon, block.LonOffset), coord(pbfNode.Lat, block.LatOffset));
                    SetTags(node, pbfNode.Keys, pbfNode.Values, strings);
                    osmDatabase.AddNode(node);
                }

                if (group.Dense != null)
                {
                    DenseNodes dense = group.Dense;
                    long id = 0, lat = 0, lon = 0;
                    int kv = 0;
                    for (int i = 0; i < dense.Ids.Count; i++)
                    {
                        id += dense.Ids[i];
                        lat += dense.Lats[i];
                        lon += dense.Lons[i];
                        OsmNode node = new OsmNode(id, coord(lon, block.LonOffset), coord(lat, block.LatOffset));
                        while (kv < dense.KeysVals.Count && dense.KeysVals[kv] != 0)
                        {
                            node.SetTag(strings[dense.KeysVals[kv]], strings[dense.KeysVals[kv + 1]]);
                            kv += 2;
                        }

                        kv++;
                        osmDatabase.AddNode(node);
                    }
                }

                foreach (Way pbfWay in group.Ways)
                {
                    OsmWay way = new OsmWay(pbfWay.Id);
                    long nodeId = 0;
                    foreach (long delta in pbfWay.Refs)
                    {
                        nodeId += delta;
                        way.Nodes.Add(nodeId);
                    }

                    SetTags(way, pbfWay.Keys, pbfWay.Values, strings);
                    osmDatabase.AddWay(way);
                }

                foreach (Relation pbfRelation in group.Relations)
                {
                    OsmRelation relation = new OsmRelation(pbfRelation.Id);
                    long memberId = 0;
                    for (int i = 0; i < pbfRelation.MemberIds.Count; i++)
                    {
                        memberId += pbfRelation.MemberIds[i];
                        relation.Members.Add(new OsmRelationMember((OsmReferenceType)pbfRelation.Types[i], memberId, strings[pbfRelation.Roles[i]]));
                    }

                    SetTags(relation, pbfRelation.Keys, pbfRelation.Values, strings);
                    osmDatabase.AddRelation(relation);
                }
            }
        }

        private static void SetTags(OsmObjectBase osmObject, List<int> keys, List<int> values, List<string> strings)
        {
            for (int i = 0; i < keys.Count; i++)
            {
                osmObject.SetTag(strings[keys[i]], strings[values[i]]);
            }
        }

        // The PBF messages (fileformat.proto and osmformat.proto), only the fields read here.
        [ProtoContract]
        private class BlobHeader
        {
            [ProtoMember(1)]
            public string Type { get; set; }

            [ProtoMember(3)]
            public int DataSize { get; set; }
        }

        [ProtoContract]
        private class Blob
        {
            [ProtoMember(1)]
            public byte[] Raw { get; set; }

            [ProtoMember(3)]
            public byte[] ZlibData { get; set; }
        }

        [ProtoContract]
        private class HeaderBlock
        {
            [ProtoMember(1)]
            public HeaderBBox BBox { get; set; }

            [ProtoMember(17)]
            public string Source { get; set; }
        }

        [ProtoContract]
        private class HeaderBBox
        {
            [ProtoMember(1, DataFormat = DataFormat.ZigZag)]
            public long Left { get; set; }

            [ProtoMember(2, DataFormat = DataFormat.ZigZag)]
            public long Right { get; set; }

            [ProtoMember(3, DataFormat = DataFormat.ZigZag)]
            public long Top { get; set; }

            [ProtoMember(4, DataFormat = DataFormat.ZigZag)]
            public long Bottom { get; set; }
        }

        [ProtoContract]
        private class PrimitiveBlock
        {
            [ProtoMember(1)]
            public StringTable StringTable { get; set; }

            [ProtoMember(2)]
            public List<PrimitiveGroup> Groups { get; } = new List<PrimitiveGroup>();

            [ProtoMember(17)]
            [DefaultValue(100)]
            public int Granularity { get; set; } = 100;

            [ProtoMember(19)]
            public long LatOffset { get; set; }

            [ProtoMember(20)]
            public long LonOffset { get; set; }
        }

        [ProtoContract]
        private class StringTable
        {
            [ProtoMember(1)]
            public List<string> Strings { get; } = new List<string>();
        }

        [ProtoContract]
        private class PrimitiveGroup
        {
            [ProtoMember(1)]
            public List<Node> Nodes { get; } = new List<Node>();

            [ProtoMember(2)]
            public DenseNodes Dense { get; set; }

            [ProtoMember(3)]
            public List<Way> Ways { get; } = new List<Way>();

            [ProtoMember(4)]
            public List<Relation> Relations { get; } = new List<Relation>();
        }

        [ProtoContract]
        private class Node
        {
            [ProtoMember(1, DataFormat = DataFormat.ZigZag)]
            public long Id { get; set; }

            [ProtoMember(2)]
            public List<int> Keys { get; } = new List<int>();

            [ProtoMember(3)]
            public List<int> Values { get; } = new List<int>();

            [ProtoMember(8, DataFormat = DataFormat.ZigZag)]
            public long Lat { get; set; }

            [ProtoMember(9, DataFormat = DataFormat.ZigZag)]
            public long Lon { get; set; }
        }

        [ProtoContract]
        private class DenseNodes
        {
            [ProtoMember(1, DataFormat = DataFormat.ZigZag)]
            public List<long> Ids { get; } = new List<long>();

            [ProtoMember(8, DataFormat = DataFormat.ZigZag)]
            public List<long> Lats { get; } = new List<long>();

            [ProtoMember(9, DataFormat = DataFormat.ZigZag)]
            public List<long> Lons { get; } = new List<long>();

            [ProtoMember(10)]
            public List<int> KeysVals { get; } = new List<int>();
        }

        [ProtoContract]
        private class Way
        {
            [ProtoMember(1)]
            public long Id { get; set; }

            [ProtoMember(2)]
            public List<int> Keys { get; } = new List<int>();

            [ProtoMember(3)]
            public List<int> Values { get; } = new List<int>();

            [ProtoMember(8, DataFormat = DataFormat.ZigZag)]
            public List<long> Refs { get; } = new List<long>();
        }

        [ProtoContract]
        private class Relation
        {
            [ProtoMember(1)]
            public long Id { get; set; }

            [ProtoMember(2)]
            public List<int> Keys { get; } = new List<int>();

            [ProtoMember(3)]
            public List<int> Values { get; } = new List<int>();

            [ProtoMember(8)]
            public List<int> Roles { get; } = new List<int>();

            [ProtoMember(9, DataFormat = DataFormat.ZigZag)]
            public List<long> MemberIds { get; } = new List<long>();

            [ProtoMember(10)]
            public List<int> Types { get; } = new List<int>();
        }
    }
}
