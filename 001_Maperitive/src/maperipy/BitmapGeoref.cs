using System.Globalization;
using Brejc.Rasters;

namespace maperipy {
  /// <summary>
  /// Georeference of a bitmap.
  /// </summary>
  [System.CodeDom.Compiler.GeneratedCodeAttribute("python", "1.0")]
  public class BitmapGeoref {
    /// <summary>
    /// Constructs an empty georeference.
    /// </summary>
    public BitmapGeoref() {
    }

    /// <summary>
    /// Constructs georeference.
    /// </summary>
    /// <param name="srid">SRID of the georeference</param>
    /// <param name="origin">origin of the bitmap</param>
    /// <param name="cell_width">width of a single cell</param>
    /// <param name="cell_height">height of a single cell</param>
    public BitmapGeoref(int srid, Point origin, double cell_width, double cell_height) {
      this.srid = srid;
      this.origin = origin;
      this.cell_width = cell_width;
      this.cell_height = cell_height;
    }

    /// <summary>
    /// Gets/sets SRID.
    /// </summary>
    public int srid { get; set; }

    /// <summary>
    /// Gets/sets origin of the bitmap.
    /// </summary>
    public Point origin { get; set; }

    /// <summary>
    /// Gets/sets cell width.
    /// </summary>
    public double cell_width { get; set; }

    /// <summary>
    /// Gets/sets cell height.
    /// </summary>
    public double cell_height { get; set; }

    public BitmapGeorefData ToNativeGeoref() {
      return new BitmapGeorefData {
        Srid = srid,
        Origin = origin.ToPointD2(),
        CellWidth = cell_width,
        CellHeight = cell_height,
      };
    }

    /// <summary>
    /// Returns string representation of the object.
    /// </summary>
    public override string ToString() {
      return string.Format(CultureInfo.InvariantCulture, "srid={0}, origin={1}, cellw={2}, cellh={3}", srid, origin, cell_width, cell_height);
    }
  }
}
