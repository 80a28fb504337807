using IronPython.Runtime;
using Maperitive;
using Microsoft.Scripting.Runtime;
using Brejc.OsmLibrary.Properties;
using TreasureChest;

namespace maperipy {
  /// <summary>
  /// Contains zoom dependand numeric value. 
  ///
  /// Value itself can is a relation describing different values for
  /// different zoom levels. The details of definition can be found 
  /// in the full reference manual.
  /// </summary>
  [System.CodeDom.Compiler.GeneratedCodeAttribute("python", "1.0")]
  public class ZoomValue : Zoomable {
    private NumericZoomableValue inner;

    /// <summary>
    /// Creates a zoom dependand value from its definition string.
    /// </summary>
    /// <param name="definition">value definition</param>
    public ZoomValue(string definition) {
      inner = NumericZoomableValue.Parse(definition);
    }

    /// <summary>
    /// Calculates value for specific zoom.
    /// </summary>
    /// <param name="context">Painting context</param>
    public double calc(PaintingContext context) {
      var evalContext = (IZoomValueEvaluationContext)context.NativeContext;
      evalContext.SetReferenceValue(evalContext.CurrentZoom);
      return inner.CalculateValue(evalContext);
    }
  }
}
