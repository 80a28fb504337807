using IronPython.Runtime;
using Maperitive;
using Microsoft.Scripting.Runtime;
using TreasureChest;
using Brejc.Cartography.Printing;
using System.Drawing.Drawing2D;
using Brejc.OsmLibrary;

namespace maperipy {
  /// <summary>
  /// Margins around or inside the element. The default value is zero margins.
  /// </summary>
  [System.CodeDom.Compiler.GeneratedCodeAttribute("python", "1.0")]
  public class Margins {
    public Margins(double margins) {
      this.right = this.bottom = this.top = this.left = margins;
    }
    public Margins(double left, double top, double right, double bottom) {
      this.left = left;
      this.top = top;
      this.right = right;
      this.bottom = bottom;
    }
    
    /// <summary>
    /// Left margin.
    /// </summary>
    public double left { get; set; }
    /// <summary>
    /// Top margin.
    /// </summary>
    public double top { get; set; }
    /// <summary>
    /// Right margin.
    /// </summary>
    public double right { get; set; }
    /// <summary>
    /// Bottom margin.
    /// </summary>
    public double bottom { get; set; }
  }
}
