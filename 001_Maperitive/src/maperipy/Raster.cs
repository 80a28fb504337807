using System;
using System.Collections;
using System.Collections.Generic;
using System.CodeDom.Compiler;
using System.Globalization;

using Microsoft.Scripting;
using Microsoft.Scripting.Runtime;
using Brejc.Rasters;
using Brejc.Geometry;
using Brejc.Geometry.ExternalFormats.EsriGrids;
using Maperitive;
using Brejc.Geometry.ExternalFormats.XyzGrids;

namespace maperipy
{
[GeneratedCode("python", "1.0")]
public class Raster : IDisposable
{
    #region Public properties
    
    public bool is_empty
    {
        get
        {
            return nativeRaster.IsEmpty;
        }
    }

    public int srid
    {
        get
        {
            return nativeRaster.Srid;
        }
        set
        {
            nativeRaster.Srid = value;
        }
    }
    
    public BoundingBox bounding_box
    {
        get
        {
            return new BoundingBox(nativeRaster.RasterBbox);
        }
    }

    public Point raster_origin
    {
        get { return new Point(nativeRaster.Origin); }
        set { nativeRaster.Origin = value.ToPointD2(); }
    }

    public int raster_width
    {
        get { return nativeRaster.RasterWidth; }
    }

    public int raster_height
    {
        get { return nativeRaster.RasterHeight; }
    }

    public double cell_width
    {
        get { return nativeRaster.CellWidth; }
        set { nativeRaster.CellWidth = value; }
    }

    public double cell_height
    {
        get { return nativeRaster.CellHeight; }
        set { nativeRaster.CellHeight = value; }
    }

    #endregion

    #region Public methods
    
    public double? get_cell_value(int x, int y)
    {
        return nativeRaster.GetCellValueDouble(x, y);
    }

    public Point get_cell_coords(double x, double y)
    {
        return new Point(nativeRaster.GetCellCoordinates(x, y));
    }

    public void set_cell_value(int x, int y, double? value)
    {
        nativeRaster.SetCellValue(x, y, value);
    }

    public void flip_vertical()
    {
        RasterUtils.FlipVertical(nativeRaster);
    }

    /// <summary>
    /// Extracts raster area with <paramref name="width"/> and <paramref name="height"/>.
    /// </summary>
    /// <param name="x">X coordinate of the left top corner.</param>
    /// <param name="y">Y coordinate of the left top corner.</param>
    /// <param name="width">Width of the extracted area.</param>
    /// <param name="height">Height of the extracted area.</param>
    /// <returns>A extracted area raster.</returns>
    public Raster extract(int x, int y, int width, int height)
    {
        return new Raster(RasterUtils.Extract(nativeRaster, x, y, width, height));
    }

    public Raster extract(BoundingBox bbox)
    {
        return new Raster(RasterUtils.Extract(nativeRaster, bbox.ToNativeBBox()));
    }

    public static Raster merge(IEnumerable<Raster> rasters)
    {
        var nativeRasters = new List<IRaster>();
        foreach (var raster in rasters)
        {
            nativeRasters.Add(raster.nativeRaster);
        }
        return new Raster(RasterUtils.Merge(nativeRasters));
    }

    public void save_ascii_grid(string file_name)
    {
        var writer = new AsciiGridWriter(App.FileSystem);
        var files = new List<string>();
        writer.Write(nativeRaster, file_name, files);

        App.log(String.Format(CultureInfo.InvariantCulture, "Saved ASCII grid file '{0}'.", files[0]));
    }

    public static Raster load_esri_grid_ascii(string file_name)
    {
        PythonHelper.Assert(file_name != null, "file_name is null");
        IRasterFileReader reader = new AsciiGridReader(App.FileSystem);
        return new Raster(reader.ReadFromFile(file_name));
    }

    public static Raster load_xyz_grid(string file_name)
    {
        PythonHelper.Assert(file_name != null, "file_name is null");
        var reader = new XyzGridReader(App.FileSystem);
        return new Raster(reader.ReadFromFile(file_name));
    }

    #endregion

    #region Internal members
    // Constructors and initializers

    [MaperipyDocsIgnore]
    public Raster(IRaster nativeRaster)
    {
        this.nativeRaster = nativeRaster;
    }

    // Private fields

    private IRaster nativeRaster;
    private bool disposed;

    #endregion

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    protected virtual void Dispose(bool disposing)
    {
        if (!this.disposed)
        {
            // Dispose managed resources.
            if (disposing && nativeRaster != null)
            {
                nativeRaster.Dispose();
            }
            disposed = true;
        }
    }

    internal IRaster NativeRaster
    {
        get { return nativeRaster; }
    }
}
}
