// Stand-in for the missing Brejc.Rasters library: an in-memory grid of values (DEMs and other grids) and raster helpers.
using System;
using System.Collections.Generic;
using System.Linq;
using Brejc.Geometry;

namespace Brejc.Rasters
{
    /// <summary>
    /// A grid raster. Cell (x, y) has its centre at Origin + (x * CellWidth, y * CellHeight);
    /// north-up rasters have row 0 at the top and a negative CellHeight.
    /// </summary>
    public class GridRaster : IRaster
    {
        private readonly int width;
        private readonly int height;
        private readonly float[] values;

        public GridRaster(int width, int height)
        {
            this.width = width;
            this.height = height;
            this.values = new float[Math.Max(0, width) * Math.Max(0, height)];
            this.CellWidth = 1;
            this.CellHeight = 1;
        }

        public bool IsEmpty
        {
            get { return this.width == 0 || this.height == 0; }
        }

        public int Srid { get; set; }

        public PointD2 Origin { get; set; }

        public double CellWidth { get; set; }

        public double CellHeight { get; set; }

        public int RasterWidth
        {
            get { return this.width; }
        }

        public int RasterHeight
        {
            get { return this.height; }
        }

        public BoundingBox RasterBbox
        {
            get { return RasterUtils.CalculateBbox(this); }
        }

        public double GetCellValueDouble(int x, int y)
        {
            return this.values[(y * this.width) + x];
        }

        public void SetCellValue(int x, int y, double? value)
        {
            this.values[(y * this.width) + x] = (float)(value ?? double.NaN);
        }

        public PointD2 GetCellCoordinates(double x, double y)
        {
            return new PointD2(this.Origin.X + (x * this.CellWidth), this.Origin.Y + (y * this.CellHeight));
        }

        public IRaster CreateEmptyCopy(int width, int height)
        {
            return new GridRaster(width, height) { Srid = this.Srid, CellWidth = this.CellWidth, CellHeight = this.CellHeight, Origin = this.Origin };
        }

        public void Dispose()
        {
        }
    }

    public static class RasterUtils
    {
        public static BoundingBox CalculateBbox(IRaster raster)
        {
            if (raster.IsEmpty)
            {
                return new BoundingBox(raster.Srid);
            }

            PointD2 first = raster.GetCellCoordinates(0, 0);
            PointD2 last = raster.GetCellCoordinates(raster.RasterWidth - 1, raster.RasterHeight - 1);
            Bounds2 bounds = new Bounds2(first, last);
            double halfWidth = Math.Abs(raster.CellWidth) / 2;
            double halfHeight = Math.Abs(raster.CellHeight) / 2;
            return new BoundingBox(raster.Srid, new Bounds2(bounds.MinX - halfWidth, bounds.MinY - halfHeight, bounds.MaxX + halfWidth, bounds.MaxY + halfHeight));
        }

        public static void FlipVertical(IRaster raster)
        {
            int h = raster.RasterHeight;
            for (int y = 0; y < h / 2; y++)
            {
                for (int x = 0; x < raster.RasterWidth; x++)
                {
                    double a = raster.GetCellValueDouble(x, y);
                    raster.SetCellValue(x, y, raster.GetCellValueDouble(x, h - 1 - y));
                    raster.SetCellValue(x, h - 1 - y, a);
                }
            }
        }

        public static IRaster Extract(IRaster raster, int x, int y, int width, int height)
        {
            int x0 = Math.Max(0, x);
            int y0 = Math.Max(0, y);
            int x1 = Math.Min(raster.RasterWidth, x + width);
            int y1 = Math.Min(raster.RasterHeight, y + height);
            IRaster result = raster.CreateEmptyCopy(Math.Max(0, x1 - x0), Math.Max(0, y1 - y0));
            result.Origin = raster.GetCellCoordinates(x0, y0);
            for (int yy = y0; yy < y1; yy++)
            {
                for (int xx = x0; xx < x1; xx++)
                {
                    result.SetCellValue(xx - x0, yy - y0, raster.GetCellValueDouble(xx, yy));
                }
            }

            return result;
        }

        public static IRaster Extract(IRaster raster, BoundingBox bbox)
        {
            int x0, y0, x1, y1;
            CellRange(raster, bbox.Bounds, out x0, out y0, out x1, out y1);
            return Extract(raster, x0, y0, x1 - x0 + 1, y1 - y0 + 1);
        }

        /// <summary>
        /// Finds the range of cells whose centres cover the given bounds (inclusive, clipped to the raster).
        /// </summary>
        public static void CellRange(IRaster raster, Bounds2 bounds, out int x0, out int y0, out int x1, out int y1)
        {
            double ax = (bounds.MinX - raster.Origin.X) / raster.CellWidth;
            double bx = (bounds.MaxX - raster.Origin.X) / raster.CellWidth;
            double ay = (bounds.MinY - raster.Origin.Y) / raster.CellHeight;
            double by = (bounds.MaxY - raster.Origin.Y) / raster.CellHeight;
            x0 = Math.Max(0, (int)Math.Floor(Math.Min(ax, bx)));
            x1 = Math.Min(raster.RasterWidth - 1, (int)Math.Ceiling(Math.Max(ax, bx)));
            y0 = Math.Max(0, (int)Math.Floor(Math.Min(ay, by)));
            y1 = Math.Min(raster.RasterHeight - 1, (int)Math.Ceiling(Math.Max(ay, by)));
        }

        /// <summary>
        /// Merges rasters with the same cell size and SRS into one raster covering all of them.
        /// </summary>
        public static IRaster Merge(IEnumerable<IRaster> rasters)
        {
            List<IRaster> list = rasters.Where(r => !r.IsEmpty).ToList();
            if (list.Count == 0)
            {
                return new GridRaster(0, 0);
            }

            IRaster first = list[0];
            double minX = list.Min(r => Math.Min(r.Origin.X, r.GetCellCoordinates(r.RasterWidth - 1, 0).X));
            double maxX = list.Max(r => Math.Max(r.Origin.X, r.GetCellCoordinates(r.RasterWidth - 1, 0).X));
            double minY = list.Min(r => Math.Min(r.Origin.Y, r.GetCellCoordinates(0, r.RasterHeight - 1).Y));
            double maxY = list.Max(r => Math.Max(r.Origin.Y, r.GetCellCoordinates(0, r.RasterHeight - 1).Y));
            int width = (int)Math.Round((maxX - minX) / Math.Abs(first.CellWidth)) + 1;
            int height = (int)Math.Round((maxY - minY) / Math.Abs(first.CellHeight)) + 1;
            IRaster result = first.CreateEmptyCopy(width, height);
            result.Origin = new PointD2(first.CellWidth > 0 ? minX : maxX, first.CellHeight > 0 ? minY : maxY);
            foreach (IRaster raster in list)
            {
                int dx = (int)Math.Round((raster.Origin.X - result.Origin.X) / result.CellWidth);
                int dy = (int)Math.Round((raster.Origin.Y - result.Origin.Y) / result.CellHeight);
                for (int y = 0; y < raster.RasterHeight; y++)
                {
                    for (int x = 0; x < raster.RasterWidth; x++)
                    {
                        int tx = dx + x;
                        int ty = dy + y;
                        if (tx >= 0 && ty >= 0 && tx < width && ty < height)
                        {
                            result.SetCellValue(tx, ty, raster.GetCellValueDouble(x, y));
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Bilinear interpolation of the raster value at the given coordinates (NaN outside the raster).
        /// </summary>
        public static double Interpolate(IRaster raster, double cx, double cy)
        {
            double fx = (cx - raster.Origin.X) / raster.CellWidth;
            double fy = (cy - raster.Origin.Y) / raster.CellHeight;
            int x = (int)Math.Floor(fx);
            int y = (int)Math.Floor(fy);
            if (x < 0 || y < 0 || x >= raster.RasterWidth || y >= raster.RasterHeight)
            {
                return double.NaN;
            }

            int x2 = Math.Min(x + 1, raster.RasterWidth - 1);
            int y2 = Math.Min(y + 1, raster.RasterHeight - 1);
            double tx = fx - x;
            double ty = fy - y;
            double top = (raster.GetCellValueDouble(x, y) * (1 - tx)) + (raster.GetCellValueDouble(x2, y) * tx);
            double bottom = (raster.GetCellValueDouble(x, y2) * (1 - tx)) + (raster.GetCellValueDouble(x2, y2) * tx);
            return (top * (1 - ty)) + (bottom * ty);
        }
    }
}
