// Stand-in for the missing Brejc.Geometry library: ESRI ASCII grid and XYZ grid readers and the ASCII grid writer.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using Brejc.Common.FileSystem;
using Brejc.Rasters;

namespace Brejc.Geometry.ExternalFormats.EsriGrids
{
    // Reads an ESRI ASCII grid (ncols, nrows, xllcorner|xllcenter, yllcorner|yllcenter, cellsize, NODATA_value, rows from the north).
    public class AsciiGridReader : IRasterFileReader
    {
        private readonly IFileSystem fileSystem;

        public AsciiGridReader(IFileSystem fileSystem)
        {
            this.fileSystem = fileSystem;
        }

        public IRaster ReadFromFile(string fileName)
        {
            Dictionary<string, double> header = new Dictionary<string, double>(StringComparer.OrdinalIgnoreCase);
            List<double> values = new List<double>();
            foreach (string line in this.fileSystem.ReadFileAsStringLines(fileName))
            {
                string[] tokens = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                if (tokens.Length == 0)
                    continue;
                if (values.Count == 0 && tokens.Length == 2 && char.IsLetter(tokens[0][0]))
                {
                    header[tokens[0]] = double.Parse(tokens[1], NumberStyles.Float, CultureInfo.InvariantCulture);
                    continue;
                }

                foreach (string token in tokens)
                    values.Add(double.Parse(token, NumberStyles.Float, CultureInfo.InvariantCulture));
            }

            int columns = (int)header["ncols"];
            int rows = (int)header["nrows"];
            double cellSize = header["cellsize"];
            double west = header.ContainsKey("xllcenter") ? header["xllcenter"] - cellSize / 2 : header["xllcorner"];
            double south = header.ContainsKey("yllcenter") ? header["yllcenter"] - cellSize / 2 : header["yllcorner"];

            GridRaster raster = new GridRaster(columns, rows);
            raster.Srid = 4326;
            raster.CellWidth = cellSize;
            raster.CellHeight = -cellSize;
            raster.Origin = new PointD2(west + cellSize / 2, south + rows * cellSize - cellSize / 2);
            double noData;
            bool hasNoData = header.TryGetValue("NODATA_value", out noData);
            for (int y = 0; y < rows; y++)
            {
                for (int x = 0; x < columns; x++)
                {
                    double value = values[y * columns + x];
                    raster.SetCellValue(x, y, hasNoData && value == noData ? double.NaN : value);
                }
            }

            return raster;
        }
    }

    public class AsciiGridWriter
    {
        public const double NoDataValue = -9999;

        private readonly IFileSystem fileSystem;

        public AsciiGridWriter(IFileSystem fileSystem)
        {
            this.fileSystem = fileSystem;
        }

        public void Write(IRaster raster, string fileName, IList<string> generatedFiles)
        {
            double cellSize = Math.Abs(raster.CellWidth);
            BoundingBox bbox = raster.RasterBbox;
            StringBuilder text = new StringBuilder();
            text.AppendFormat(CultureInfo.InvariantCulture, "ncols {0}\n", raster.RasterWidth);
            text.AppendFormat(CultureInfo.InvariantCulture, "nrows {0}\n", raster.RasterHeight);
            text.AppendFormat(CultureInfo.InvariantCulture, "xllcorner {0}\n", bbox.Bounds.MinX.ToString("R", CultureInfo.InvariantCulture));
            text.AppendFormat(CultureInfo.InvariantCulture, "yllcorner {0}\n", bbox.Bounds.MinY.ToString("R", CultureInfo.InvariantCulture));
            text.AppendFormat(CultureInfo.InvariantCulture, "cellsize {0}\n", cellSize.ToString("R", CultureInfo.InvariantCulture));
            text.AppendFormat(CultureInfo.InvariantCulture, "NODATA_value {0}\n", NoDataValue);

            bool northUp = raster.CellHeight < 0;
            for (int row = 0; row < raster.RasterHeight; row++)
            {
                int y = northUp ? row : raster.RasterHeight - 1 - row;
                for (int x = 0; x < raster.RasterWidth; x++)
                {
                    double value = raster.GetCellValueDouble(x, y);
                    if (x > 0)
                        text.Append(' ');
                    text.Append((double.IsNaN(value) ? NoDataValue : value).ToString(CultureInfo.InvariantCulture));
                }

                text.Append('\n');
            }

            this.fileSystem.SaveToFile(fileName, text.ToString(), new UTF8Encoding(false));
            generatedFiles.Add(fileName);
        }
    }
}

namespace Brejc.Geometry.ExternalFormats.XyzGrids
{
    // Reads "x y z" lines of a regular grid (in any order) into a north-up raster.
    public class XyzGridReader : IRasterFileReader
    {
        private readonly IFileSystem fileSystem;

        public XyzGridReader(IFileSystem fileSystem)
        {
            this.fileSystem = fileSystem;
        }

        public IRaster ReadFromFile(string fileName)
        {
            List<double[]> points = new List<double[]>();
            SortedSet<double> xs = new SortedSet<double>();
            SortedSet<double> ys = new SortedSet<double>();
            foreach (string line in this.fileSystem.ReadFileAsStringLines(fileName))
            {
                string[] tokens = line.Split(new[] { ' ', '\t', ',', ';' }, StringSplitOptions.RemoveEmptyEntries);
                double x, y, z;
                if (tokens.Length < 3
                    || !double.TryParse(tokens[0], NumberStyles.Float, CultureInfo.InvariantCulture, out x)
                    || !double.TryParse(tokens[1], NumberStyles.Float, CultureInfo.InvariantCulture, out y)
                    || !double.TryParse(tokens[2], NumberStyles.Float, CultureInfo.InvariantCulture, out z))
                    continue;
                points.Add(new[] { x, y, z });
                xs.Add(x);
                ys.Add(y);
            }

            if (points.Count == 0)
                throw new InvalidDataException(string.Format(CultureInfo.InvariantCulture, "'{0}' holds no XYZ points.", fileName));

            double cellWidth = SmallestStep(xs);
            double cellHeight = SmallestStep(ys);
            int columns = (int)Math.Round((xs.Max - xs.Min) / cellWidth) + 1;
            int rows = (int)Math.Round((ys.Max - ys.Min) / cellHeight) + 1;

            GridRaster raster = new GridRaster(columns, rows);
            raster.Srid = 4326;
            raster.CellWidth = cellWidth;
            raster.CellHeight = -cellHeight;
            raster.Origin = new PointD2(xs.Min, ys.Max);
            for (int y = 0; y < rows; y++)
            {
                for (int x = 0; x < columns; x++)
                    raster.SetCellValue(x, y, double.NaN);
            }

            foreach (double[] point in points)
            {
                int x = (int)Math.Round((point[0] - xs.Min) / cellWidth);
                int y = (int)Math.Round((ys.Max - point[1]) / cellHeight);
                raster.SetCellValue(x, y, point[2]);
            }

            return raster;
        }

        private static double SmallestStep(SortedSet<double> values)
        {
            double step = double.MaxValue;
            double previous = double.NaN;
            foreach (double value in values)
            {
                if (!double.IsNaN(previous))
                    step = Math.Min(step, value - previous);
                previous = value;
            }

            return step == double.MaxValue ? 1 : step;
        }
    }
}
