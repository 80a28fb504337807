// Stand-in for the missing Brejc.Rasters library: raster interfaces, colour depths, georeferencing data and raster readers.
using System;
using System.Collections.Generic;
using Brejc.Common.Tasks;
using Brejc.Geometry;

namespace Brejc.Rasters
{
    public enum ColorDepth
    {
        Depth8bit = 8,
        Depth32bit = 32,
    }

    public interface IRaster : IDisposable
    {
        bool IsEmpty { get; }

        int Srid { get; set; }

        PointD2 Origin { get; set; }

        double CellWidth { get; set; }

        double CellHeight { get; set; }

        int RasterWidth { get; }

        int RasterHeight { get; }

        BoundingBox RasterBbox { get; }

        double GetCellValueDouble(int x, int y);

        void SetCellValue(int x, int y, double? value);

        PointD2 GetCellCoordinates(double x, double y);

        IRaster CreateEmptyCopy(int width, int height);
    }

    public interface IBitmapRaster : IRaster
    {
        string FileName { get; }

        System.Drawing.Bitmap Bitmap { get; }

        IBitmapRaster Extract(int x, int y, int width, int height);

        IBitmapRaster Extract(BoundingBox bbox);
    }

    public interface IRasterMask
    {
        bool IsMasked(double x, double y);
    }

    public interface IRasterSource
    {
        string SourceId { get; }

        IRaster FetchRaster(ITaskExecutionContext taskExecutionContext, BoundingBox bbox);
    }

    public interface IRasterFileReader
    {
        IRaster ReadFromFile(string fileName);
    }

    public interface IBitmapRasterFileLoader
    {
        IBitmapRaster ReadFromFile(string fileName);

        IBitmapRaster ReadFromFile(string fileName, BitmapGeorefData georef);
    }

    public interface IBitmapRasterFileSaver
    {
        void Save(IBitmapRaster raster, string fileName, BitmapFileSaveSettings settings, IList<string> generatedFiles);
    }

    public class BitmapFileSaveSettings
    {
        private ColorDepth colorDepth = ColorDepth.Depth32bit;

        public ColorDepth ColorDepth
        {
            get { return this.colorDepth; }
            set { this.colorDepth = value; }
        }
    }

    public class BitmapGeorefData
    {
        public int Srid { get; set; }

        public PointD2 Origin { get; set; }

        public double CellWidth { get; set; }

        public double CellHeight { get; set; }
    }
}
