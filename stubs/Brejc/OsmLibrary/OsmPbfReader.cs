// Stand-in for the missing Brejc.OsmLibrary library: OSM PBF reading (hand-written protobuf decoding, zlib blobs).
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;
using Brejc.Geometry;

namespace Brejc.OsmLibrary
{
    public class OsmPbfReader : OsmReaderBase
    {
        public override void Read(Stream stream, IInMemoryOsmDataSource osmDatabase)
        {
            byte[] lengthBytes = new byte[4];
            while (ReadFully(stream, lengthBytes) == 4)
            {
                int headerLength = (lengthBytes[0] << 24) | (lengthBytes[1] << 16) | (lengthBytes[2] << 8) | lengthBytes[3];
                string blobType = null;
                int blobSize = 0;
                ProtoReader header = new ProtoReader(ReadBytes(stream, headerLength));
                while (header.Next())
                {
                    if (header.Field == 1)
                    {
                        blobType = Encoding.UTF8.GetString(header.ReadBytes());
                    }
                    else if (header.Field == 3)
                    {
                        blobSize = (int)header.ReadVarint();
                    }
                    else
                    {
                        header.Skip();
                    }
                }

                byte[] data = ReadBlob(ReadBytes(stream, blobSize));
                if (blobType == "OSMHeader")
                {
                    ReadHeaderBlock(data, osmDatabase);
                }
                else if (blobType == "OSMData")
                {
                    ReadPrimitiveBlock(data, osmDatabase);
                    if (this.ShouldStop())
                    {
                        return;
                    }
                }
            }
        }

        private static byte[] ReadBlob(byte[] blob)
        {
            ProtoReader reader = new ProtoReader(blob);
            int rawSize = 0;
            byte[] raw = null;
            byte[] zlib = null;
            while (reader.Next())
            {
                switch (reader.Field)
                {
                    case 1:
                        raw = reader.ReadBytes();
                        break;
                    case 2:
                        rawSize = (int)reader.ReadVarint();
                        break;
                    case 3:
                        zlib = reader.ReadBytes();
                        break;
                    default:
                        reader.Skip();
                        break;
                }
            }

            if (raw != null)
            {
                return raw;
            }

            if (zlib == null)
            {
                throw new NotSupportedException("Unsupported PBF blob compression.");
            }

            // Skip the 2-byte zlib header, the rest is a plain deflate stream.
            using (DeflateStream deflate = new DeflateStream(new MemoryStream(zlib, 2, zlib.Length - 2), CompressionMode.Decompress))
            {
                byte[] result = new byte[rawSize];
                ReadFully(deflate, result);
                return result;
            }
        }

        private static void ReadHeaderBlock(byte[] data, IInMemoryOsmDataSource osmDatabase)
        {
            ProtoReader reader = new ProtoReader(data);
            Bounds2 bounds = null;
            string source = null;
            while (reader.Next())
            {
                if (reader.Field == 1)
                {
                    ProtoReader bbox = reader.ReadMessage();
                    double[] values = new double[5];
                    while (bbox.Next())
                    {
                        values[bbox.Field] = bbox.ReadSignedVarint() * 1e-9;
                    }

                    bounds = new Bounds2(values[1], values[4], values[2], values[3]);
                }
                else if (reader.Field == 17)
                {
                    source = Encoding.UTF8.GetString(reader.ReadBytes());
                }
                else
                {
                    reader.Skip();
                }
            }

            if (bounds != null)
            {
                osmDatabase.AddBoundingBox(new OsmBoundingBox(bounds, source));
            }
        }

        private static void ReadPrimitiveBlock(byte[] data, IInMemoryOsmDataSource osmDatabase)
        {
            List<string> strings = new List<string>();
            List<byte[]> groups = new List<byte[]>();
            long granularity = 100;
            long latOffset = 0;
            long lonOffset = 0;
            ProtoReader reader = new ProtoReader(data);
            while (reader.Next())
            {
                switch (reader.Field)
                {
                    case 1:
                        ProtoReader table = reader.ReadMessage();
                        while (table.Next())
                        {
                            strings.Add(Encoding.UTF8.GetString(table.ReadBytes()));
                        }

                        break;
                    case 2:
                        groups.Add(reader.ReadBytes());
                        break;
                    case 17:
                        granularity = (long)reader.ReadVarint();
                        break;
                    case 19:
                        latOffset = (long)reader.ReadVarint();
                        break;
                    case 20:
                        lonOffset = (long)reader.ReadVarint();
                        break;
                    default:
                        reader.Skip();
                        break;
                }
            }

            Func<long, long, double> coord = (value, offset) => 1e-9 * (offset + (granularity * value));
            foreach (byte[] group in groups)
            {
                ProtoReader groupReader = new ProtoReader(group);
                while (groupReader.Next())
                {
                    switch (groupReader.Field)
                    {
                        case 1:
                            ReadNode(groupReader.ReadMessage(), strings, coord, latOffset, lonOffset, osmDatabase);
                            break;
                        case 2:
                            ReadDenseNodes(groupReader.ReadMessage(), strings, coord, latOffset, lonOffset, osmDatabase);
                            break;
                        case 3:
                            ReadWay(groupReader.ReadMessage(), strings, osmDatabase);
                            break;
                        case 4:
                            ReadRelation(groupReader.ReadMessage(), strings, osmDatabase);
                            break;
                        default:
                            groupReader.Skip();
                            break;
                    }
                }
            }
        }

        private static void ReadNode(ProtoReader reader, List<string> strings, Func<long, long, double> coord, long latOffset, long lonOffset, IInMemoryOsmDataSource osmDatabase)
        {
            long id = 0, lat = 0, lon = 0;
            List<long> keys = new List<long>();
            List<long> values = new List<long>();
            while (reader.Next())
            {
                switch (reader.Field)
                {
                    case 1:
                        id = reader.ReadSignedVarint();
                        break;
                    case 2:
                        reader.ReadPacked(keys, false);
                        break;
                    case 3:
                        reader.ReadPacked(values, false);
                        break;
                    case 8:
                        lat = reader.ReadSignedVarint();
                        break;
                    case 9:
                        lon = reader.ReadSignedVarint();
                        break;
                    default:
                        reader.Skip();
                        break;
                }
            }

            OsmNode node = new OsmNode(id, coord(lon, lonOffset), coord(lat, latOffset));
            SetTags(node, keys, values, strings);
            osmDatabase.AddNode(node);
        }

        private static void ReadDenseNodes(ProtoReader reader, List<string> strings, Func<long, long, double> coord, long latOffset, long lonOffset, IInMemoryOsmDataSource osmDatabase)
        {
            List<long> ids = new List<long>();
            List<long> lats = new List<long>();
            List<long> lons = new List<long>();
            List<long> keysVals = new List<long>();
            while (reader.Next())
            {
                switch (reader.Field)
                {
                    case 1:
                        reader.ReadPacked(ids, true);
                        break;
                    case 8:
                        reader.ReadPacked(lats, true);
                        break;
                    case 9:
                        reader.ReadPacked(lons, true);
                        break;
                    case 10:
                        reader.ReadPacked(keysVals, false);
                        break;
                    default:
                        reader.Skip();
                        break;
                }
            }

            long id = 0, lat = 0, lon = 0;
            int kv = 0;
            for (int i = 0; i < ids.Count; i++)
            {
                id += ids[i];
                lat += lats[i];
                lon += lons[i];
                OsmNode node = new OsmNode(id, coord(lon, lonOffset), coord(lat, latOffset));
                while (kv < keysVals.Count && keysVals[kv] != 0)
                {
                    node.SetTag(strings[(int)keysVals[kv]], strings[(int)keysVals[kv + 1]]);
                    kv += 2;
                }

                kv++;
                osmDatabase.AddNode(node);
            }
        }

        private static void ReadWay(ProtoReader reader, List<string> strings, IInMemoryOsmDataSource osmDatabase)
        {
            long id = 0;
            List<long> keys = new List<long>();
            List<long> values = new List<long>();
            List<long> refs = new List<long>();
            while (reader.Next())
            {
                switch (reader.Field)
                {
                    case 1:
                        id = (long)reader.ReadVarint();
                        break;
                    case 2:
                        reader.ReadPacked(keys, false);
                        break;
                    case 3:
                        reader.ReadPacked(values, false);
                        break;
                    case 8:
                        reader.ReadPacked(refs, true);
                        break;
                    default:
                        reader.Skip();
                        break;
                }
            }

            OsmWay way = new OsmWay(id);
            long nodeId = 0;
            foreach (long delta in refs)
            {
                nodeId += delta;
                way.Nodes.Add(nodeId);
            }

            SetTags(way, keys, values, strings);
            osmDatabase.AddWay(way);
        }

        private static void ReadRelation(ProtoReader reader, List<string> strings, IInMemoryOsmDataSource osmDatabase)
        {
            long id = 0;
            List<long> keys = new List<long>();
            List<long> values = new List<long>();
            List<long> roles = new List<long>();
            List<long> memberIds = new List<long>();
            List<long> types = new List<long>();
            while (reader.Next())
            {
                switch (reader.Field)
                {
                    case 1:
                        id = (long)reader.ReadVarint();
                        break;
                    case 2:
                        reader.ReadPacked(keys, false);
                        break;
                    case 3:
                        reader.ReadPacked(values, false);
                        break;
                    case 8:
                        reader.ReadPacked(roles, false);
                        break;
                    case 9:
                        reader.ReadPacked(memberIds, true);
                        break;
                    case 10:
                        reader.ReadPacked(types, false);
                        break;
                    default:
                        reader.Skip();
                        break;
                }
            }

            OsmRelation relation = new OsmRelation(id);
            long memberId = 0;
            for (int i = 0; i < memberIds.Count; i++)
            {
                memberId += memberIds[i];
                relation.Members.Add(new OsmRelationMember((OsmReferenceType)types[i], memberId, strings[(int)roles[i]]));
            }

            SetTags(relation, keys, values, strings);
            osmDatabase.AddRelation(relation);
        }

        private static void SetTags(OsmObjectBase osmObject, List<long> keys, List<long> values, List<string> strings)
        {
            for (int i = 0; i < keys.Count; i++)
            {
                osmObject.SetTag(strings[(int)keys[i]], strings[(int)values[i]]);
            }
        }

        private static byte[] ReadBytes(Stream stream, int count)
        {
            byte[] buffer = new byte[count];
            if (ReadFully(stream, buffer) != count)
            {
                throw new EndOfStreamException("Truncated PBF file.");
            }

            return buffer;
        }

        private static int ReadFully(Stream stream, byte[] buffer)
        {
            int total = 0;
            int read;
            while (total < buffer.Length && (read = stream.Read(buffer, total, buffer.Length - total)) > 0)
            {
                total += read;
            }

            return total;
        }

        /// <summary>
        /// Reads protobuf wire format fields from a byte range.
        /// </summary>
        private class ProtoReader
        {
            private readonly byte[] data;
            private readonly int end;
            private int position;
            private int wireType;

            public ProtoReader(byte[] data)
                : this(data, 0, data.Length)
            {
            }

            private ProtoReader(byte[] data, int start, int end)
            {
                this.data = data;
                this.position = start;
                this.end = end;
            }

            public int Field { get; private set; }

            public bool Next()
            {
                if (this.position >= this.end)
                {
                    return false;
                }

                ulong key = this.ReadVarint();
                this.Field = (int)(key >> 3);
                this.wireType = (int)(key & 7);
                return true;
            }

            public ulong ReadVarint()
            {
                ulong result = 0;
                int shift = 0;
                byte b;
                do
                {
                    b = this.data[this.position++];
                    result |= (ulong)(b & 0x7F) << shift;
                    shift += 7;
                }
                while ((b & 0x80) != 0);
                return result;
            }

            public long ReadSignedVarint()
            {
                ulong value = this.ReadVarint();
                return (long)(value >> 1) ^ -(long)(value & 1);
            }

            public byte[] ReadBytes()
            {
                int length = (int)this.ReadVarint();
                byte[] result = new byte[length];
                Buffer.BlockCopy(this.data, this.position, result, 0, length);
                this.position += length;
                return result;
            }

            public ProtoReader ReadMessage()
            {
                int length = (int)this.ReadVarint();
                ProtoReader message = new ProtoReader(this.data, this.position, this.position + length);
                this.position += length;
                return message;
            }

            /// <summary>
            /// Reads a packed (or single) varint field into the list, zigzag-decoded when signed.
            /// </summary>
            public void ReadPacked(List<long> list, bool signed)
            {
                if (this.wireType != 2)
                {
                    list.Add(signed ? this.ReadSignedVarint() : (long)this.ReadVarint());
                    return;
                }

                int packedEnd = (int)this.ReadVarint() + this.position;
                while (this.position < packedEnd)
                {
                    list.Add(signed ? this.ReadSignedVarint() : (long)this.ReadVarint());
                }
            }

            public void Skip()
            {
                switch (this.wireType)
                {
                    case 0:
                        this.ReadVarint();
                        break;
                    case 1:
                        this.position += 8;
                        break;
                    case 2:
                        int length = (int)this.ReadVarint();
                        this.position += length;
                        break;
                    case 5:
                        this.position += 4;
                        break;
                    default:
                        throw new InvalidDataException("Unsupported protobuf wire type " + this.wireType);
                }
            }
        }
    }
}
