using System.Collections.Generic;
using System.Drawing;
using IronPython.Runtime;
using Maperitive;
using Microsoft.Scripting.Runtime;
using TreasureChest;
using Brejc.OsmLibrary;
using Brejc.Rasters;
using Brejc.Geometry.Rasters;

namespace maperipy {
  /// <summary>
  /// Bitmap image.
  /// </summary>
  [System.CodeDom.Compiler.GeneratedCodeAttribute("python", "1.0")]
  public class Bitmap : Raster {
    static IBitmapRasterFileSaver _bitmapRasterFileSaver;
    static IBitmapRasterFileLoader _bitmapRasterFileLoader;
    readonly IBitmapRaster nativeBitmapRaster;

    /// <summary>
    /// Constructs bitmap.
    /// </summary>
    /// <param name="nativeBitmapRaster">native bitmap</param>
    [MaperipyDocsIgnore]
    public Bitmap(IBitmapRaster nativeBitmapRaster)
      : base(nativeBitmapRaster) {
      this.nativeBitmapRaster = nativeBitmapRaster;
    }

    /// <summary>
    /// Gets file name the bitmap was loaded from.
    /// </summary>
    public string file_name {
      get {
        return nativeBitmapRaster.FileName;
      }
    }

    /// <summary>
    /// Gets native raster.
    /// </summary>
    public IBitmapRaster NativeBitmapRaster {
      get {
        return this.nativeBitmapRaster;
      }
    }

    /// <summary>
    /// Extracts sub-bitmap (new bitmap with same pixels as original) image.
    /// </summary>
    /// <param name="x">x coordinate of sub-image</param>
    /// <param name="y">y coordinate of sub-image</param>
    /// <param name="width">Width of sub-image</param>
    /// <param name="height">Height of sub-image</param>
    /// <returns>new bitmap containing same pixels as original</returns>
    public Bitmap extract(int x, int y, int width, int height) {
      return new Bitmap(nativeBitmapRaster.Extract(x, y, width, height));
    }

    /// <summary>
    /// Extracts bitmap which is part of this bitmap pointed to by bounding box.
    /// </summary>
    /// <param name="bbox">bounding box</param>
    /// <returns>new bitmap extracted from this bitmap</returns>
    public Bitmap extract(BoundingBox bbox) {
      return new Bitmap(nativeBitmapRaster.Extract(bbox.ToNativeBBox()));
    }

    /// <summary>
    /// Loads a bitmap from file.
    /// </summary>
    /// <param name="file_name">file name to laod from</param>
    /// <returns>new bitmap instance</returns>
    public static Bitmap load(string file_name) {
      return new Bitmap(_bitmapRasterFileLoader.ReadFromFile(file_name));
    }

    /// <summary>
    /// Loads a bitmap from file.
    /// </summary>
    /// <param name="file_name">file name to laod from</param>
    /// <param name="georeference">bitmap georeference</param>
    /// <returns>new bitmap instance</returns>
    public static Bitmap load(string file_name, BitmapGeoref georeference) {
      return new Bitmap(_bitmapRasterFileLoader.ReadFromFile(file_name, georeference.ToNativeGeoref()));
    }

    /// <summary>
    /// Saves the bitmap to the specified file.
    /// </summary>
    /// <param name="file_name">file name to save the bitmap to</param>
    public void save(string file_name) {
      var settings = new BitmapFileSaveSettings();
      _bitmapRasterFileSaver.Save(this.NativeBitmapRaster, file_name, settings, new List<string>());
    }

    /// <summary>
    /// Saves the bitmap to the specified file, together with a world file.
    /// </summary>
    /// <param name="file_name">file name to save the bitmap to</param>
    public void save_with_worldfile(string file_name) {
      var settings = new BitmapFileSaveSettings();
      _bitmapRasterFileSaver.Save(this.NativeBitmapRaster, file_name, settings, new List<string>());
      var worldFile = new WorldFile(App.WorldFileHandler.ConstructWorldFileName(file_name)) {
        Coordinates = raster_origin.ToPointD2(),
        PixelSizeX = cell_width,
        PixelSizeY = cell_height,
      };
      worldFile.Save(App.FileSystem, new List<string>());
    }

    internal static void Initialize(IBitmapRasterFileSaver bitmapRasterFileSaver, IBitmapRasterFileLoader bitmapRasterFileLoader) {
      _bitmapRasterFileSaver = bitmapRasterFileSaver;
      _bitmapRasterFileLoader = bitmapRasterFileLoader;
    }
  }
}
