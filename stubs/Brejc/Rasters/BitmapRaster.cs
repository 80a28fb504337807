// Stand-in for the missing Brejc.Rasters library: georeferenced bitmaps (System.Drawing), their loading from files with
// a .georef file and/or a world file, and their saving.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using Brejc.Geometry;
using Brejc.Geometry.Rasters;

namespace Brejc.Rasters
{
    /// <summary>
    /// A bitmap raster. Cell (0, 0) is the top-left pixel; north-up bitmaps have a negative CellHeight.
    /// A cell value is the pixel's ARGB value.
    /// </summary>
    public class BitmapRaster : IBitmapRaster
    {
        private System.Drawing.Bitmap bitmap;

        public BitmapRaster(System.Drawing.Bitmap bitmap, BitmapGeorefData georef, string fileName)
        {
            this.bitmap = bitmap;
            this.FileName = fileName;
            this.Srid = georef.Srid;
            this.Origin = georef.Origin;
            this.CellWidth = georef.CellWidth;
            this.CellHeight = georef.CellHeight;
        }

        public string FileName { get; set; }

        public System.Drawing.Bitmap Bitmap
        {
            get { return this.bitmap; }
        }

        public bool IsEmpty
        {
            get { return this.bitmap == null || this.bitmap.Width == 0 || this.bitmap.Height == 0; }
        }

        public int Srid { get; set; }

        public PointD2 Origin { get; set; }

        public double CellWidth { get; set; }

        public double CellHeight { get; set; }

        public int RasterWidth
        {
            get { return this.bitmap.Width; }
        }

        public int RasterHeight
        {
            get { return this.bitmap.Height; }
        }

        public BoundingBox RasterBbox
        {
            get { return RasterUtils.CalculateBbox(this); }
        }

        public BitmapGeorefData Georef
        {
            get { return new BitmapGeorefData { Srid = this.Srid, Origin = this.Origin, CellWidth = this.CellWidth, CellHeight = this.CellHeight }; }
        }

        public static implicit operator Image(BitmapRaster raster)
        {
            return raster.bitmap;
        }

        public double GetCellValueDouble(int x, int y)
        {
            return this.bitmap.GetPixel(x, y).ToArgb();
        }

        public void SetCellValue(int x, int y, double? value)
        {
            this.bitmap.SetPixel(x, y, Color.FromArgb(value.HasValue ? (int)(long)value.Value : 0));
        }

        public PointD2 GetCellCoordinates(double x, double y)
        {
            return new PointD2(this.Origin.X + (x * this.CellWidth), this.Origin.Y + (y * this.CellHeight));
        }

        public IRaster CreateEmptyCopy(int width, int height)
        {
            return new BitmapRaster(new System.Drawing.Bitmap(Math.Max(1, width), Math.Max(1, height), PixelFormat.Format32bppArgb), this.Georef, null);
        }

        public IBitmapRaster Extract(int x, int y, int width, int height)
        {
            Rectangle rect = Rectangle.Intersect(new Rectangle(x, y, width, height), new Rectangle(0, 0, this.bitmap.Width, this.bitmap.Height));
            BitmapGeorefData georef = this.Georef;
            georef.Origin = this.GetCellCoordinates(rect.X, rect.Y);
            return new BitmapRaster(this.bitmap.Clone(rect, PixelFormat.Format32bppArgb), georef, null);
        }

        public IBitmapRaster Extract(BoundingBox bbox)
        {
            int x0, y0, x1, y1;
            RasterUtils.CellRange(this, bbox.Bounds, out x0, out y0, out x1, out y1);
            return this.Extract(x0, y0, x1 - x0 + 1, y1 - y0 + 1);
        }

        public void Dispose()
        {
            if (this.bitmap != null)
            {
                this.bitmap.Dispose();
                this.bitmap = null;
            }
        }
    }

    /// <summary>
    /// Reads bitmaps. The georeference comes from the "file.georef" file (lines "srid=", "origin-x=", "origin-y=",
    /// "cell-width=", "cell-height="), the world file next to the bitmap overrides origin and cell size.
    /// </summary>
    public class BitmapRasterFileLoader : IBitmapRasterFileLoader, IRasterFileReader
    {
        public IBitmapRaster ReadFromFile(string fileName)
        {
            BitmapGeorefData georef = ReadGeoref(fileName);
            return this.ReadFromFile(fileName, georef);
        }

        public IBitmapRaster ReadFromFile(string fileName, BitmapGeorefData georef)
        {
            System.Drawing.Bitmap bitmap;
            using (Image image = Image.FromFile(fileName))
            {
                bitmap = new System.Drawing.Bitmap(image);
            }

            return new BitmapRaster(bitmap, georef, fileName);
        }

        IRaster IRasterFileReader.ReadFromFile(string fileName)
        {
            return this.ReadFromFile(fileName);
        }

        public static BitmapGeorefData ReadGeoref(string fileName)
        {
            BitmapGeorefData georef = new BitmapGeorefData { Srid = 3857, Origin = new PointD2(0, 0), CellWidth = 1, CellHeight = -1 };
            string georefFile = fileName + ".georef";
            if (File.Exists(georefFile))
            {
                Dictionary<string, double> values = new Dictionary<string, double>();
                foreach (string line in File.ReadAllLines(georefFile))
                {
                    string[] parts = line.Split('=');
                    double value;
                    if (parts.Length == 2 && double.TryParse(parts[1].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out value))
                    {
                        values[parts[0].Trim().ToLowerInvariant()] = value;
                    }
                }

                double v;
                if (values.TryGetValue("srid", out v))
                {
                    georef.Srid = (int)v;
                }

                if (values.ContainsKey("origin-x") && values.ContainsKey("origin-y"))
                {
                    georef.Origin = new PointD2(values["origin-x"], values["origin-y"]);
                }

                if (values.TryGetValue("cell-width", out v))
                {
                    georef.CellWidth = v;
                }

                if (values.TryGetValue("cell-height", out v))
                {
                    georef.CellHeight = v;
                }
            }

            string worldFileName = new WorldFileHandler().ConstructWorldFileName(fileName);
            if (File.Exists(worldFileName))
            {
                WorldFile worldFile = WorldFile.Load(worldFileName);
                georef.Origin = worldFile.Coordinates;
                georef.CellWidth = worldFile.PixelSizeX;
                georef.CellHeight = worldFile.PixelSizeY;
            }

            return georef;
        }

        public static void WriteGeoref(string fileName, BitmapGeorefData georef)
        {
            File.WriteAllText(
                fileName + ".georef",
                string.Format(
                    CultureInfo.InvariantCulture,
                    "srid={0}\norigin-x={1:R}\norigin-y={2:R}\ncell-width={3:R}\ncell-height={4:R}\n",
                    georef.Srid,
                    georef.Origin.X,
                    georef.Origin.Y,
                    georef.CellWidth,
                    georef.CellHeight));
        }
    }

    public class BitmapRasterFileSaver : IBitmapRasterFileSaver
    {
        public void Save(IBitmapRaster raster, string fileName, BitmapFileSaveSettings settings, IList<string> generatedFiles)
        {
            string dir = Path.GetDirectoryName(Path.GetFullPath(fileName));
            Directory.CreateDirectory(dir);
            raster.Bitmap.Save(fileName, ImageFormatFromFileName(fileName));
            generatedFiles.Add(fileName);
            BitmapRaster bitmapRaster = raster as BitmapRaster;
            if (bitmapRaster != null)
            {
                bitmapRaster.FileName = fileName;
            }
        }

        public static ImageFormat ImageFormatFromFileName(string fileName)
        {
            switch (Path.GetExtension(fileName).ToLowerInvariant())
            {
                case ".jpg":
                case ".jpeg":
                    return ImageFormat.Jpeg;
                case ".bmp":
                    return ImageFormat.Bmp;
                case ".tif":
                case ".tiff":
                    return ImageFormat.Tiff;
                case ".gif":
                    return ImageFormat.Gif;
                default:
                    return ImageFormat.Png;
            }
        }
    }
}
