// Stand-in for the missing Brejc.Geometry library: reading and writing dBASE III (.dbf) attribute tables.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using Brejc.Common.FileSystem;

namespace Brejc.Geometry.ExternalFormats.Dbase
{
    public enum DbaseFieldType
    {
        Character,
        Numeric,
        Float,
        Integer,
        Date,
        Logical,
    }

    public class DbaseField
    {
        public DbaseField(string name, int fieldIndex)
        {
            this.Name = name;
            this.FieldIndex = fieldIndex;
            this.FieldType = DbaseFieldType.Character;
            this.FieldLength = 254;
        }

        public string Name { get; private set; }

        public int FieldIndex { get; private set; }

        public DbaseFieldType FieldType { get; set; }

        public int FieldLength { get; set; }

        public int DecimalCount { get; set; }
    }

    public class DbaseRecord
    {
        private readonly object[] values;

        public DbaseRecord(DbaseDatabase database)
        {
            this.values = new object[database.FieldsCount];
        }

        public object this[int fieldIndex]
        {
            get { return this.values[fieldIndex]; }
            set { this.values[fieldIndex] = value; }
        }
    }

    public class DbaseDatabase
    {
        private readonly List<DbaseField> fields = new List<DbaseField>();
        private readonly List<DbaseRecord> records = new List<DbaseRecord>();

        public IList<DbaseField> Fields
        {
            get { return this.fields; }
        }

        public int FieldsCount
        {
            get { return this.fields.Count; }
        }

        public IList<DbaseRecord> Records
        {
            get { return this.records; }
        }

        public DbaseField CreateField(string name)
        {
            DbaseField field = new DbaseField(name, this.fields.Count);
            this.fields.Add(field);
            return field;
        }

        public void AddRecord(DbaseRecord record)
        {
            this.records.Add(record);
        }
    }

    public interface IDbaseFileReader
    {
        DbaseDatabase Read(string fileName);
    }

    public class DbaseFileReader : IDbaseFileReader
    {
        private readonly IFileSystem fileSystem;

        public DbaseFileReader(IFileSystem fileSystem)
        {
            this.fileSystem = fileSystem;
        }

        public DbaseDatabase Read(string fileName)
        {
            Encoding encoding = DbaseEncoding.ForFile(this.fileSystem, fileName);
            DbaseDatabase database = new DbaseDatabase();
            using (Stream stream = this.fileSystem.OpenFileToRead(fileName))
            using (BinaryReader reader = new BinaryReader(stream))
            {
                reader.ReadByte();
                reader.ReadBytes(3);
                int recordsCount = reader.ReadInt32();
                short headerLength = reader.ReadInt16();
                short recordLength = reader.ReadInt16();
                reader.ReadBytes(20);

                List<char> types = new List<char>();
                int fieldsCount = (headerLength - 33) / 32;
                for (int i = 0; i < fieldsCount; i++)
                {
                    byte[] nameBytes = reader.ReadBytes(11);
                    char type = (char)reader.ReadByte();
                    reader.ReadBytes(4);
                    int length = reader.ReadByte();
                    int decimals = reader.ReadByte();
                    reader.ReadBytes(14);

                    int nameLength = Array.IndexOf(nameBytes, (byte)0);
                    DbaseField field = database.CreateField(Encoding.ASCII.GetString(nameBytes, 0, nameLength < 0 ? 11 : nameLength));
                    field.FieldLength = length;
                    field.DecimalCount = decimals;
                    field.FieldType = ToFieldType(type, decimals);
                    types.Add(type);
                }

                stream.Seek(headerLength, SeekOrigin.Begin);
                for (int r = 0; r < recordsCount; r++)
                {
                    byte[] data = reader.ReadBytes(recordLength);
                    if (data.Length < recordLength)
                        break;
                    if (data[0] == '*')
                        continue;

                    DbaseRecord record = new DbaseRecord(database);
                    int offset = 1;
                    foreach (DbaseField field in database.Fields)
                    {
                        string text = encoding.GetString(data, offset, field.FieldLength).Trim('\0', ' ');
                        record[field.FieldIndex] = ParseValue(field, text);
                        offset += field.FieldLength;
                    }

                    database.AddRecord(record);
                }
            }

            return database;
        }

        private static DbaseFieldType ToFieldType(char type, int decimals)
        {
            switch (char.ToUpperInvariant(type))
            {
                case 'N':
                    return decimals == 0 ? DbaseFieldType.Integer : DbaseFieldType.Numeric;
                case 'F':
                    return DbaseFieldType.Float;
                case 'D':
                    return DbaseFieldType.Date;
                case 'L':
                    return DbaseFieldType.Logical;
                default:
                    return DbaseFieldType.Character;
            }
        }

        private static object ParseValue(DbaseField field, string text)
        {
            if (field.FieldType == DbaseFieldType.Character)
                return text;
            if (text.Length == 0 || text.StartsWith("*", StringComparison.Ordinal))
                return null;

            switch (field.FieldType)
            {
                case DbaseFieldType.Integer:
                    long longValue;
                    if (long.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out longValue))
                    {
                        if (longValue >= int.MinValue && longValue <= int.MaxValue)
                            return (int)longValue;
                        return longValue;
                    }

                    return null;
                case DbaseFieldType.Numeric:
                case DbaseFieldType.Float:
                    double doubleValue;
                    if (double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out doubleValue))
                        return doubleValue;
                    return null;
                case DbaseFieldType.Date:
                    DateTime date;
                    if (DateTime.TryParseExact(text, "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None, out date))
                        return date;
                    return null;
                case DbaseFieldType.Logical:
                    if ("YyTt".IndexOf(text[0]) >= 0)
                        return true;
                    if ("NnFf".IndexOf(text[0]) >= 0)
                        return false;
                    return null;
                default:
                    return text;
            }
        }
    }

    public class DbaseFileWriter
    {
        private readonly IFileSystem fileSystem;

        public DbaseFileWriter(IFileSystem fileSystem)
        {
            this.fileSystem = fileSystem;
        }

        public void Write(DbaseDatabase database, string fileName)
        {
            Encoding encoding = Encoding.UTF8;
            int recordLength = 1;
            foreach (DbaseField field in database.Fields)
                recordLength += field.FieldLength;
            short headerLength = (short)(32 + database.FieldsCount * 32 + 1);

            using (Stream stream = this.fileSystem.OpenFileToWrite(fileName))
            using (BinaryWriter writer = new BinaryWriter(stream))
            {
                DateTime now = DateTime.Now;
                writer.Write((byte)0x03);
                writer.Write((byte)(now.Year - 1900));
                writer.Write((byte)now.Month);
                writer.Write((byte)now.Day);
                writer.Write(database.Records.Count);
                writer.Write(headerLength);
                writer.Write((short)recordLength);
                writer.Write(new byte[20]);

                foreach (DbaseField field in database.Fields)
                {
                    byte[] name = new byte[11];
                    byte[] nameBytes = Encoding.ASCII.GetBytes(field.Name);
                    Array.Copy(nameBytes, name, Math.Min(10, nameBytes.Length));
                    writer.Write(name);
                    writer.Write((byte)TypeCode(field.FieldType));
                    writer.Write(new byte[4]);
                    writer.Write((byte)field.FieldLength);
                    writer.Write((byte)(field.FieldType == DbaseFieldType.Integer ? 0 : field.DecimalCount));
                    writer.Write(new byte[14]);
                }

                writer.Write((byte)0x0d);
                foreach (DbaseRecord record in database.Records)
                {
                    writer.Write((byte)' ');
                    foreach (DbaseField field in database.Fields)
                        writer.Write(FormatValue(field, record[field.FieldIndex], encoding));
                }

                writer.Write((byte)0x1a);
            }

            this.fileSystem.SaveToFile(Path.ChangeExtension(fileName, ".cpg"), "UTF-8", Encoding.ASCII);
        }

        private static char TypeCode(DbaseFieldType type)
        {
            switch (type)
            {
                case DbaseFieldType.Numeric:
                case DbaseFieldType.Integer:
                    return 'N';
                case DbaseFieldType.Float:
                    return 'F';
                case DbaseFieldType.Date:
                    return 'D';
                case DbaseFieldType.Logical:
                    return 'L';
                default:
                    return 'C';
            }
        }

        private static byte[] FormatValue(DbaseField field, object value, Encoding encoding)
        {
            byte[] bytes = new byte[field.FieldLength];
            bool rightAligned = field.FieldType != DbaseFieldType.Character;
            string text = FormatText(field, value);
            byte[] textBytes = encoding.GetBytes(text);
            int length = Math.Min(textBytes.Length, bytes.Length);
            for (int i = 0; i < bytes.Length; i++)
                bytes[i] = (byte)' ';
            Array.Copy(textBytes, 0, bytes, rightAligned ? bytes.Length - length : 0, length);
            return bytes;
        }

        private static string FormatText(DbaseField field, object value)
        {
            if (value == null)
                return string.Empty;

            switch (field.FieldType)
            {
                case DbaseFieldType.Date:
                    return ((DateTime)value).ToString("yyyyMMdd", CultureInfo.InvariantCulture);
                case DbaseFieldType.Logical:
                    return (bool)value ? "T" : "F";
                case DbaseFieldType.Integer:
                    return Convert.ToInt64(value, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture);
                case DbaseFieldType.Numeric:
                case DbaseFieldType.Float:
                    double number = Convert.ToDouble(value, CultureInfo.InvariantCulture);
                    string text = number.ToString("R", CultureInfo.InvariantCulture);
                    for (int digits = 15; text.Length > field.FieldLength && digits > 1; digits--)
                        text = number.ToString("G" + digits.ToString(CultureInfo.InvariantCulture), CultureInfo.InvariantCulture);
                    return text;
                default:
                    return Convert.ToString(value, CultureInfo.InvariantCulture);
            }
        }
    }

    internal static class DbaseEncoding
    {
        // The code page named by the .cpg file next to the .dbf, UTF-8 when there is none.
        public static Encoding ForFile(IFileSystem fileSystem, string dbfFileName)
        {
            string cpgFileName = Path.ChangeExtension(dbfFileName, ".cpg");
            if (fileSystem.DoesFileExist(cpgFileName))
            {
                try
                {
                    return Encoding.GetEncoding(fileSystem.ReadFileAsString(cpgFileName).Trim());
                }
                catch (ArgumentException)
                {
                }
                catch (NotSupportedException)
                {
                }
            }

            return Encoding.UTF8;
        }
    }
}
