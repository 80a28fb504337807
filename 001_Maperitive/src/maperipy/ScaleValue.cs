using IronPython.Runtime;
using Maperitive;
using Microsoft.Scripting.Runtime;
using Brejc.OsmLibrary.Properties;
using TreasureChest;

namespace maperipy {
  /// <summary>
  /// Contains scale dependand numeric value.
  /// Value itself can is a relation describing different values for different map scales.
  /// The details of definition can be found in the full reference manual.
  /// </summary>
  [System.CodeDom.Compiler.GeneratedCodeAttribute("python", "1.0")]
  public class ScaleValue : Zoomable {
    private NumericZoomableValue inner;

    /// <summary>
    /// Creates a scale dependand value from its definition string.
    /// </summary>
    /// <param name="definition">string definition</param>
    public ScaleValue(string definition) {
      inner = NumericZoomableValue.Parse(definition);
    }

    /// <summary>
    /// Calculates value for specific scale.
    /// </summary>
    /// <param name="context">Painting context</param>
    public double calc(PaintingContext context) {
      var evalContext = (IZoomValueEvaluationContext)context.NativeContext;
      var scale = context.MapNavigator.GetMapScale(100.0);
      evalContext.SetReferenceValue(scale);
      return inner.CalculateValueUsingReferenceValue(evalContext);
    }
  }
}
