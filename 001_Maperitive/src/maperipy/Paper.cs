using System;
using System.Drawing;
using IronPython.Runtime;
using Maperitive;
using Microsoft.Scripting.Runtime;
using TreasureChest;
using Brejc.Cartography.Printing;
using System.Drawing.Drawing2D;
using Brejc.OsmLibrary;

namespace maperipy {
  /// <summary>
  /// Printing paper.
  /// </summary>
  [System.CodeDom.Compiler.GeneratedCodeAttribute("python", "1.0")]
  public class Paper {
    private readonly Brejc.Cartography.Printing.Paper nativePaper;

    /// <summary>
    /// Creates custom-sized paper.
    /// </summary>
    /// <param name="width">Width of the paper</param>
    /// <param name="height">Height of the paper</param>
    public Paper(float width, float height) {
      this.nativePaper = new Brejc.Cartography.Printing.Paper();
      this.width = width;
      this.height = height;
    }

    /// <summary>
    /// Creates paper of standard size.
    /// </summary>
    /// <param name="paper_size">Paper size</param>
    public Paper(string paper_size) {
      PaperSize size = null;
      string str = paper_size.ToUpperInvariant();
      if (str == "A4") {
        size = new PaperSize(str, 297, 210);
      }
      else {
        PythonHelper.Assert(false, "Unknown paper size '{0}'", paper_size);
      }
      this.nativePaper = new Brejc.Cartography.Printing.Paper();
      this.nativePaper.Size = size;
    }

    /// <summary>
    /// Constructs paper
    /// </summary>
    /// <param name="nativePaper">native paper</param>
    [MaperipyDocsIgnore]
    public Paper(Brejc.Cartography.Printing.Paper nativePaper) {
      this.nativePaper = nativePaper;
    }

    /// <summary>
    /// Gets width of the paper.
    /// </summary>
    public float width {
      get {
        return nativePaper.Size.PaperWidth;
      }
      set {
        nativePaper.Size = new PaperSize(null, value, height);
      }
    }

    /// <summary>
    /// Gets height of the paper.
    /// </summary>
    public float height {
      get {
        return nativePaper.Size.PaperHeight;
      }
      set {
        nativePaper.Size = new PaperSize(null, width, value);
      }
    }

    /// <summary>
    /// Gets/sets paper orientation.
    /// </summary>
    public PaperOrientation orientation {
      get {
        return nativePaper.Orientation == Brejc.Cartography.Printing.PaperOrientation.PORTRAIT ? PaperOrientation.PORTRAIT : PaperOrientation.LANDSCAPE;
      }
      set {
        if (value == PaperOrientation.PORTRAIT) {
          nativePaper.Orientation = Brejc.Cartography.Printing.PaperOrientation.PORTRAIT;
        }
        else {
          nativePaper.Orientation = Brejc.Cartography.Printing.PaperOrientation.LANDSCAPE;
        }
      }
    }

    /// <summary>
    /// Gets/sets paper margins.
    /// </summary>
    public Margins margins {
      get {
        return new Margins(nativePaper.Margins.Left, nativePaper.Margins.Top, nativePaper.Margins.Right, nativePaper.Margins.Bottom);
      }
      set {
        nativePaper.Margins = new PaperMargins((float)value.left, (float)value.top, (float)value.right, (float)value.bottom);
      }
    }

    /// <summary>
    /// Returns naative paper.
    /// </summary>
    public Brejc.Cartography.Printing.Paper NativePaper {
      get {
        return nativePaper;
      }
    }
  }
}
