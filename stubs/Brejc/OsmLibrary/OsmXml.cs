// Stand-in for the missing Brejc.OsmLibrary library: OSM XML reading (plain or .bz2) and writing.
using System;
using System.Globalization;
using System.IO;
using System.Text;
using System.Xml;
using Brejc.Common.FileSystem;
using Brejc.Common.Tasks;
using Brejc.Geometry;
using ICSharpCode.SharpZipLib.BZip2;

namespace Brejc.OsmLibrary
{
    public interface IOsmReader
    {
        void Read(Stream stream, IInMemoryOsmDataSource osmDatabase);
    }

    public class OsmReaderSettings
    {
        public int NodesCounterMarker { get; set; }

        public int WaysCounterMarker { get; set; }

        public int RelationsCounterMarker { get; set; }
    }

    public abstract class OsmReaderBase : IOsmReader
    {
        private int objectsRead;

        public bool AllowCancellation { get; set; }

        public ITaskExecutionContext TaskExecutionContext { get; set; }

        public abstract void Read(Stream stream, IInMemoryOsmDataSource osmDatabase);

        public void Read(string fileName, IFileSystem fileSystem, IInMemoryOsmDataSource osmDatabase)
        {
            using (Stream stream = File.OpenRead(fileName))
            {
                if (fileName.EndsWith(".bz2", StringComparison.OrdinalIgnoreCase))
                {
                    using (Stream bz2Stream = new BZip2InputStream(stream))
                    {
                        this.Read(bz2Stream, osmDatabase);
                    }
                }
                else
                {
                    this.Read(stream, osmDatabase);
                }
            }
        }

        /// <summary>
        /// Counts a read object and tells whether the reading should stop (the task was aborted).
        /// </summary>
        protected bool ShouldStop()
        {
            this.objectsRead++;
            return this.AllowCancellation && this.TaskExecutionContext != null && (this.objectsRead % 10000) == 0 && this.TaskExecutionContext.ShouldAbort;
        }
    }

    public class OsmXmlReader : OsmReaderBase
    {
        public override void Read(Stream stream, IInMemoryOsmDataSource osmDatabase)
        {
            XmlReaderSettings settings = new XmlReaderSettings { IgnoreWhitespace = true, IgnoreComments = true, DtdProcessing = DtdProcessing.Ignore };
            using (XmlReader reader = XmlReader.Create(stream, settings))
            {
                string generator = null;
                OsmObjectBase current = null;
                bool alreadyAdvanced = false;
                while (alreadyAdvanced || reader.Read())
                {
                    alreadyAdvanced = false;
                    if (reader.NodeType != XmlNodeType.Element)
                    {
                        continue;
                    }

                    switch (reader.Name)
                    {
                        case "osm":
                            generator = reader.GetAttribute("generator");
                            break;
                        case "bounds":
                            osmDatabase.AddBoundingBox(new OsmBoundingBox(
                                new Bounds2(Number(reader, "minlon"), Number(reader, "minlat"), Number(reader, "maxlon"), Number(reader, "maxlat")),
                                reader.GetAttribute("origin") ?? generator));
                            break;
                        case "bound":
                            string[] box = reader.GetAttribute("box").Split(',');
                            Func<int, double> part = i => double.Parse(box[i], NumberStyles.Float, CultureInfo.InvariantCulture);
                            osmDatabase.AddBoundingBox(new OsmBoundingBox(new Bounds2(part(1), part(0), part(3), part(2)), reader.GetAttribute("origin") ?? generator));
                            break;
                        case "node":
                            OsmNode node = new OsmNode(Id(reader, "id"), Number(reader, "lon"), Number(reader, "lat"));
                            osmDatabase.AddNode(node);
                            current = node;
                            break;
                        case "way":
                            OsmWay way = new OsmWay(Id(reader, "id"));
                            osmDatabase.AddWay(way);
                            current = way;
                            break;
                        case "relation":
                            OsmRelation relation = new OsmRelation(Id(reader, "id"));
                            osmDatabase.AddRelation(relation);
                            current = relation;
                            break;
                        case "nd":
                            ((OsmWay)current).Nodes.Add(Id(reader, "ref"));
                            break;
                        case "member":
                            OsmReferenceType type = (OsmReferenceType)Enum.Parse(typeof(OsmReferenceType), reader.GetAttribute("type"), true);
                            ((OsmRelation)current).Members.Add(new OsmRelationMember(type, Id(reader, "ref"), reader.GetAttribute("role") ?? string.Empty));
                            break;
                        case "tag":
                            current.SetTag(reader.GetAttribute("k"), reader.GetAttribute("v"));
                            break;
                        case "note":
                        case "remark":
                            string name = reader.Name;
                            osmDatabase.Notes.Add(Tuple.Create(name, reader.ReadElementContentAsString()));
                            alreadyAdvanced = true;
                            continue;
                    }

                    if (reader.Depth == 1 && this.ShouldStop())
                    {
                        return;
                    }
                }
            }
        }

        private static long Id(XmlReader reader, string attribute)
        {
            return long.Parse(reader.GetAttribute(attribute), NumberStyles.Integer, CultureInfo.InvariantCulture);
        }

        private static double Number(XmlReader reader, string attribute)
        {
            return double.Parse(reader.GetAttribute(attribute), NumberStyles.Float, CultureInfo.InvariantCulture);
        }
    }

    public class OsmXmlWriterSettings
    {
        private string generatorName = "Brejc.OsmLibrary";

        public string GeneratorName
        {
            get { return this.generatorName; }
            set { this.generatorName = value; }
        }
    }

    public class OsmXmlWriter
    {
        private readonly OsmXmlWriterSettings settings = new OsmXmlWriterSettings();

        public OsmXmlWriterSettings Settings
        {
            get { return this.settings; }
        }

        public void Write(string fileName, IFileSystem fileSystem, IInMemoryOsmDataSource osmDatabase)
        {
            string dir = Path.GetDirectoryName(Path.GetFullPath(fileName));
            Directory.CreateDirectory(dir);
            using (Stream stream = File.Create(fileName))
            {
                this.Write(stream, osmDatabase);
            }
        }

        public void Write(Stream stream, IInMemoryOsmDataSource osmDatabase)
        {
            XmlWriterSettings xmlSettings = new XmlWriterSettings { Indent = true, Encoding = new UTF8Encoding(false) };
            using (XmlWriter writer = XmlWriter.Create(stream, xmlSettings))
            {
                writer.WriteStartDocument();
                writer.WriteStartElement("osm");
                writer.WriteAttributeString("version", "0.6");
                writer.WriteAttributeString("generator", this.settings.GeneratorName);
                foreach (OsmBoundingBox bbox in osmDatabase.BoundingBoxes)
                {
                    writer.WriteStartElement("bounds");
                    writer.WriteAttributeString("minlat", Format(bbox.Bounds.MinY));
                    writer.WriteAttributeString("minlon", Format(bbox.Bounds.MinX));
                    writer.WriteAttributeString("maxlat", Format(bbox.Bounds.MaxY));
                    writer.WriteAttributeString("maxlon", Format(bbox.Bounds.MaxX));
                    if (bbox.Origin != null)
                    {
                        writer.WriteAttributeString("origin", bbox.Origin);
                    }

                    writer.WriteEndElement();
                }

                foreach (OsmNode node in osmDatabase.Nodes)
                {
                    writer.WriteStartElement("node");
                    writer.WriteAttributeString("id", node.ObjectId.ToString(CultureInfo.InvariantCulture));
                    writer.WriteAttributeString("lat", Format(node.Y));
                    writer.WriteAttributeString("lon", Format(node.X));
                    WriteTags(writer, node);
                    writer.WriteEndElement();
                }

                foreach (OsmWay way in osmDatabase.Ways)
                {
                    writer.WriteStartElement("way");
                    writer.WriteAttributeString("id", way.ObjectId.ToString(CultureInfo.InvariantCulture));
                    foreach (long nodeId in way.Nodes)
                    {
                        writer.WriteStartElement("nd");
                        writer.WriteAttributeString("ref", nodeId.ToString(CultureInfo.InvariantCulture));
                        writer.WriteEndElement();
                    }

                    WriteTags(writer, way);
                    writer.WriteEndElement();
                }

                foreach (OsmRelation relation in osmDatabase.Relations)
                {
                    writer.WriteStartElement("relation");
                    writer.WriteAttributeString("id", relation.ObjectId.ToString(CultureInfo.InvariantCulture));
                    foreach (OsmRelationMember member in relation.Members)
                    {
                        writer.WriteStartElement("member");
                        writer.WriteAttributeString("type", member.MemberReference.ReferenceType.ToString().ToLowerInvariant());
                        writer.WriteAttributeString("ref", member.MemberReference.ReferenceId.ToString(CultureInfo.InvariantCulture));
                        writer.WriteAttributeString("role", member.Role ?? string.Empty);
                        writer.WriteEndElement();
                    }

                    WriteTags(writer, relation);
                    writer.WriteEndElement();
                }

                writer.WriteEndElement();
                writer.WriteEndDocument();
            }
        }

        private static void WriteTags(XmlWriter writer, OsmObjectBase osmObject)
        {
            foreach (Tag tag in osmObject.Tags)
            {
                writer.WriteStartElement("tag");
                writer.WriteAttributeString("k", tag.Key);
                writer.WriteAttributeString("v", tag.Value ?? string.Empty);
                writer.WriteEndElement();
            }
        }

        private static string Format(double value)
        {
            return value.ToString("0.#######", CultureInfo.InvariantCulture);
        }
    }
}
