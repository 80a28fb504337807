/*
 * Turns a shapefile into an in-memory OSM data set inside an OSM file map source. Each point shape
 * becomes one node, and each part of any other shape becomes a way over newly created nodes. Nodes
 * and ways share one ID counter starting at 1. The shape's dBase record, when there is one, is
 * copied as tags onto its node or onto each of its ways. Sources loaded here get no update
 * watcher.
 */
namespace Maperitive.Services.MapDataSourceLoading
{
    using System;
    using System.Globalization;
    using Brejc.Common.FileSystem;
    using Brejc.Common.Tasks;
    using Brejc.Geometry.ExternalFormats.Dbase;
    using Brejc.Geometry.ExternalFormats.Shapefiles;
    using Brejc.OsmLibrary;
    using Karta;
    using Karta.DataSources;

    /// <summary>
    /// The loading half of <see cref="ShapefileLoader"/>: shapes become OSM nodes and ways tagged with their attributes.
    /// </summary>
    public partial class ShapefileLoader
    {
        private readonly IMapDataSourceFactory mapDataSourceFactory;
        private readonly IFileSystem fileSystem;

        public ShapefileLoader(IMapDataSourceFactory mapDataSourceFactory, IFileSystem fileSystem)
        {
            this.mapDataSourceFactory = mapDataSourceFactory;
            this.fileSystem = fileSystem;
        }

        public IMapDataSource Load(string fileName, ITaskExecutionContext context)
        {
            ShapefileFile shapefile = new ShapefileReader(this.fileSystem, new DbaseFileReader(this.fileSystem)).Read(fileName);
            InMemoryOsmDatabase osmDatabase = new InMemoryOsmDatabase();
            // A single counter serves both nodes and ways, so no two objects share an ID. For
            // example, a point followed by a two-point line gives node 1, way 2 and nodes 3 and 4.
            long nextId = 1;
            for (int i = 0; i < shapefile.ShapesCount; i++)
            {
                IShape shape = shapefile.Shapes[i];
                PointShape pointShape = shape as PointShape;
                if (pointShape != null)
                {
                    OsmNode node = new OsmNode(nextId++, pointShape.Point.X, pointShape.Point.Y);
                    this.CopyAttributes(shapefile, i, node);
                    osmDatabase.AddNode(node);
                    continue;
                }

                // Every shape that is not a PointShape is cast to MultiPartShape, so any other
                // shape type throws InvalidCastException here.
                MultiPartShape multiPartShape = (MultiPartShape)shape;
                for (int part = 0; part < multiPartShape.Parts.Length; part++)
                {
                    // Parts holds the index of each part's first point, and a part ends where the
                    // next one begins or at the last point. For example, with Parts {0, 4} and 7
                    // points, part 0 covers points 0 to 3 and part 1 covers points 4 to 6.
                    int end = part + 1 < multiPartShape.Parts.Length ? multiPartShape.Parts[part + 1] : multiPartShape.Points.PointsCount;
                    OsmWay way = new OsmWay(nextId++);
                    for (int p = multiPartShape.Parts[part]; p < end; p++)
                    {
                        // The check p > start keeps a one-point part from reusing its only point.
                        // Exact coordinate equality is required, so a polygon ring whose ends
                        // differ even slightly stays open, and only Polygon shapes are closed this
                        // way.
                        if (p == end - 1 && p > multiPartShape.Parts[part] && multiPartShape is Polygon
                            && multiPartShape.Points[p].X == multiPartShape.Points[multiPartShape.Parts[part]].X && multiPartShape.Points[p].Y == multiPartShape.Points[multiPartShape.Parts[part]].Y)
                        {
                            // a polygon ring repeats its first point as the last: close the way on the first node
                            way.Nodes.Add(way.Nodes[0]);
                            continue;
                        }

                        OsmNode node = new OsmNode(nextId++, multiPartShape.Points[p].X, multiPartShape.Points[p].Y);
                        osmDatabase.AddNode(node);
                        way.Nodes.Add(node.ObjectId);
                    }

                    // Every part gets the same tags from the shape's record, so a three-part line
                    // becomes three identically tagged ways.
                    this.CopyAttributes(shapefile, i, way);
                    osmDatabase.AddWay(way);
                }
            }

            OsmFileMapDataSource mapDataSource = this.mapDataSourceFactory.CreateOsmFileMapDataSource();
            mapDataSource.FileName = fileName;
            mapDataSource.OsmData = osmDatabase;
            return mapDataSource;
        }

        public IUpdateWatcher GetUpdateWatcher(IMapDataSource mapDataSource)
        {
            // Shapefiles are not watched for changes.
            return null;
        }

        private void CopyAttributes(ShapefileFile shapefile, int shapeIndex, OsmObjectBase osmObject)
        {
            // A shape with no matching record, because there is no attribute table or there are
            // more shapes than records, is left untagged instead of failing.
            if (!shapefile.HasAttributes || shapeIndex >= shapefile.Attributes.Records.Count)
            {
                return;
            }

            DbaseRecord record = shapefile.Attributes.Records[shapeIndex];
            foreach (DbaseField field in shapefile.Attributes.Fields)
            {
                object value = record[field.FieldIndex];
                if (value != null)
                {
                    // Null values set no tag. Field names are lower-cased and values are converted
                    // with the invariant culture and trimmed, so a field NAME holding " Main St "
                    // becomes name=Main St.
                    osmObject.SetTag(field.Name.ToLowerInvariant(), Convert.ToString(value, CultureInfo.InvariantCulture).Trim());
                }
            }
        }
    }
}
