// Stand-in for the missing Brejc.Geometry library: reading and writing ESRI shapefiles (.shp, .shx and the .dbf attributes).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Brejc.Common.FileSystem;
using Brejc.Geometry.ExternalFormats.Dbase;

namespace Brejc.Geometry.ExternalFormats.Shapefiles
{
    public interface IShape
    {
        int ShapeType { get; }
    }

    public class PointShape : IShape
    {
        public PointShape(double x, double y)
        {
            this.Point = new PointD2(x, y);
        }

        public int ShapeType
        {
            get { return 1; }
        }

        public PointD2 Point { get; private set; }
    }

    // A shape of parts: Parts holds the index of each part's first point in Points.
    public abstract class MultiPartShape : IShape
    {
        protected MultiPartShape()
        {
            this.Parts = new int[0];
            this.Points = new PointD2List(0);
        }

        public abstract int ShapeType { get; }

        public int[] Parts { get; set; }

        public IPointD2List Points { get; set; }
    }

    public class PolyLine : MultiPartShape
    {
        public override int ShapeType
        {
            get { return 3; }
        }
    }

    public class Polygon : MultiPartShape
    {
        public override int ShapeType
        {
            get { return 5; }
        }
    }

    public class ShapefileFile
    {
        public ShapefileFile()
        {
            this.Shapes = new List<IShape>();
        }

        public IList<IShape> Shapes { get; private set; }

        public int ShapesCount
        {
            get { return this.Shapes.Count; }
        }

        public DbaseDatabase Attributes { get; set; }

        public bool HasAttributes
        {
            get { return this.Attributes != null; }
        }
    }

    public interface IShapefileReader
    {
        ShapefileFile Read(string fileName);
    }

    public interface IShapefileWriter
    {
        void Write(ShapefileFile shapefile, string fileName);
    }

    public class ShapefileReader : IShapefileReader
    {
        private readonly IFileSystem fileSystem;
        private readonly IDbaseFileReader attributesReader;

        public ShapefileReader(IFileSystem fileSystem, IDbaseFileReader attributesReader)
        {
            this.fileSystem = fileSystem;
            this.attributesReader = attributesReader;
        }

        public ShapefileFile Read(string fileName)
        {
            ShapefileFile file = new ShapefileFile();
            using (Stream stream = this.fileSystem.OpenFileToRead(fileName))
            using (BinaryReader reader = new BinaryReader(stream))
            {
                if (ReadBigEndianInt(reader) != 9994)
                    throw new InvalidDataException(string.Format(CultureInfo.InvariantCulture, "'{0}' is not a shapefile.", fileName));
                reader.ReadBytes(20);
                long fileLength = ReadBigEndianInt(reader) * 2L;
                reader.ReadBytes(4 + 4 + 64);

                while (stream.Position + 8 <= fileLength)
                {
                    ReadBigEndianInt(reader);
                    int contentLength = ReadBigEndianInt(reader) * 2;
                    long contentEnd = stream.Position + contentLength;
                    file.Shapes.Add(ReadShape(reader, fileName));
                    stream.Seek(contentEnd, SeekOrigin.Begin);
                }
            }

            string dbfFileName = Path.ChangeExtension(fileName, ".dbf");
            if (this.fileSystem.DoesFileExist(dbfFileName))
                file.Attributes = this.attributesReader.Read(dbfFileName);

            return file;
        }

        private static IShape ReadShape(BinaryReader reader, string fileName)
        {
            int shapeType = reader.ReadInt32();
            switch (shapeType)
            {
                case 1:
                case 11:
                case 21:
                    return new PointShape(reader.ReadDouble(), reader.ReadDouble());
                case 3:
                case 13:
                case 23:
                    return ReadParts(reader, new PolyLine());
                case 5:
                case 15:
                case 25:
                    return ReadParts(reader, new Polygon());
                default:
                    throw new NotSupportedException(string.Format(CultureInfo.InvariantCulture, "Shape type {0} in '{1}' is not supported.", shapeType, fileName));
            }
        }

        private static IShape ReadParts(BinaryReader reader, MultiPartShape shape)
        {
            reader.ReadBytes(32);
            int partsCount = reader.ReadInt32();
            int pointsCount = reader.ReadInt32();
            int[] parts = new int[partsCount];
            for (int i = 0; i < partsCount; i++)
                parts[i] = reader.ReadInt32();

            PointD2Array points = new PointD2Array(pointsCount);
            for (int i = 0; i < pointsCount; i++)
                points.SetPoint(i, reader.ReadDouble(), reader.ReadDouble());

            shape.Parts = parts;
            shape.Points = points;
            return shape;
        }

        private static int ReadBigEndianInt(BinaryReader reader)
        {
            byte[] bytes = reader.ReadBytes(4);
            return (bytes[0] << 24) | (bytes[1] << 16) | (bytes[2] << 8) | bytes[3];
        }
    }

    public class ShapefileWriter : IShapefileWriter
    {
        private readonly IFileSystem fileSystem;
        private readonly DbaseFileWriter attributesWriter;

        public ShapefileWriter(IFileSystem fileSystem, DbaseFileWriter attributesWriter)
        {
            this.fileSystem = fileSystem;
            this.attributesWriter = attributesWriter;
        }

        public void Write(ShapefileFile shapefile, string fileName)
        {
            Bounds2 bounds = new Bounds2();
            List<byte[]> records = new List<byte[]>();
            int shapeType = 0;
            foreach (IShape shape in shapefile.Shapes)
            {
                shapeType = shape.ShapeType;
                records.Add(EncodeShape(shape, bounds));
            }

            string shxFileName = Path.ChangeExtension(fileName, ".shx");
            using (Stream shp = this.fileSystem.OpenFileToWrite(Path.ChangeExtension(fileName, ".shp")))
            using (Stream shx = this.fileSystem.OpenFileToWrite(shxFileName))
            using (BinaryWriter shpWriter = new BinaryWriter(shp))
            using (BinaryWriter shxWriter = new BinaryWriter(shx))
            {
                int shpLength = 100;
                foreach (byte[] record in records)
                    shpLength += 8 + record.Length;
                WriteHeader(shpWriter, shpLength, shapeType, bounds);
                WriteHeader(shxWriter, 100 + 8 * records.Count, shapeType, bounds);

                int offset = 100;
                for (int i = 0; i < records.Count; i++)
                {
                    WriteBigEndianInt(shxWriter, offset / 2);
                    WriteBigEndianInt(shxWriter, records[i].Length / 2);
                    WriteBigEndianInt(shpWriter, i + 1);
                    WriteBigEndianInt(shpWriter, records[i].Length / 2);
                    shpWriter.Write(records[i]);
                    offset += 8 + records[i].Length;
                }
            }

            if (shapefile.HasAttributes)
                this.attributesWriter.Write(shapefile.Attributes, Path.ChangeExtension(fileName, ".dbf"));
        }

        private static byte[] EncodeShape(IShape shape, Bounds2 allBounds)
        {
            using (MemoryStream stream = new MemoryStream())
            using (BinaryWriter writer = new BinaryWriter(stream))
            {
                writer.Write(shape.ShapeType);
                PointShape point = shape as PointShape;
                if (point != null)
                {
                    writer.Write(point.Point.X);
                    writer.Write(point.Point.Y);
                    allBounds.ExtendToCover(point.Point.X, point.Point.Y);
                }
                else
                {
                    MultiPartShape parts = (MultiPartShape)shape;
                    Bounds2 bounds = new Bounds2();
                    parts.Points.ForEachPoint((x, y) => bounds.ExtendToCover(x, y));
                    allBounds.ExtendWith(bounds);
                    WriteBounds(writer, bounds);
                    writer.Write(parts.Parts.Length);
                    writer.Write(parts.Points.PointsCount);
                    foreach (int part in parts.Parts)
                        writer.Write(part);
                    parts.Points.ForEachPoint((x, y) =>
                    {
                        writer.Write(x);
                        writer.Write(y);
                    });
                }

                writer.Flush();
                return stream.ToArray();
            }
        }

        private static void WriteHeader(BinaryWriter writer, int fileLength, int shapeType, Bounds2 bounds)
        {
            WriteBigEndianInt(writer, 9994);
            writer.Write(new byte[20]);
            WriteBigEndianInt(writer, fileLength / 2);
            writer.Write(1000);
            writer.Write(shapeType);
            WriteBounds(writer, bounds);
            writer.Write(new byte[32]);
        }

        private static void WriteBounds(BinaryWriter writer, Bounds2 bounds)
        {
            bool empty = bounds.IsEmpty;
            writer.Write(empty ? 0 : bounds.MinX);
            writer.Write(empty ? 0 : bounds.MinY);
            writer.Write(empty ? 0 : bounds.MaxX);
            writer.Write(empty ? 0 : bounds.MaxY);
        }

        private static void WriteBigEndianInt(BinaryWriter writer, int value)
        {
            writer.Write((byte)(value >> 24));
            writer.Write((byte)(value >> 16));
            writer.Write((byte)(value >> 8));
            writer.Write((byte)value);
        }
    }
}
