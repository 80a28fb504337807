using System;
using IronPython.Runtime;
using Maperitive;
using Microsoft.Scripting.Runtime;
using TreasureChest;
using Brejc.Cartography.Printing;
using System.Drawing.Drawing2D;
using Brejc.OsmLibrary;
using Brejc.MapProjections;

namespace maperipy {
  /// <summary>
  /// Printing bounds.
  /// </summary>
  [System.CodeDom.Compiler.GeneratedCodeAttribute("python", "1.0")]
  public class PrintBounds {
    private readonly IPrintingBounds nativeBounds;

    /// <summary>
    /// Constructs page bounds.
    /// </summary>
    /// <param name="nativeBounds">native print bounds</param>
    [MaperipyDocsIgnore]
    public PrintBounds(IPrintingBounds nativeBounds) {
      this.nativeBounds = nativeBounds;
    }

    /// <summary>
    /// Constructs print bounds.
    /// </summary>
    /// <param name="bbox">bounding box</param>
    public PrintBounds(BoundingBox bbox) {
    }

    /// <summary>
    /// Gets/sets paper size.
    /// </summary>
    public Paper Paper {
      get {
        return new Paper(nativeBounds.Paper);
      }
      set {
        nativeBounds.ChangePaper(value.NativePaper);
      }
    }

    /// <summary>
    /// Gets native bounds.
    /// </summary>
    public IPrintingBounds NativeBounds {
      get {
        return nativeBounds;
      }
    }

    /// <summary>
    /// Iterates the print bounds using a callback method.
    /// </summary>
    /// <param name="page_paper">Paper on which to print the prints</param>
    /// <param name="map_scale">Map scale</param>
    /// <param name="overlap_factor">How much should the pages overlap (0 for no overlap, 0.5 for 50% overlap, 1 for 100% overlap)</param>
    /// <param name="page_breaks_filter">Method for filtering out superfluous page brakes</param>
    /// <param name="page_action">Iteration method</param>
    public bool break_into_pages(Paper page_paper, double map_scale, double overlap_factor, Func<int, int, bool> page_breaks_filter, Action<int, int, PrintBounds> page_action) {
      return nativeBounds.BreakIntoPages(App.TaskExecutionContext, page_paper.NativePaper, map_scale, overlap_factor, page_breaks_filter, (x, y, pb) => page_action(x, y, new PrintBounds(pb)));
    }
  }
}
