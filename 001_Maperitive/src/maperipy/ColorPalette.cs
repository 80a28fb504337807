using System.Collections.Generic;
using System.Drawing;
using IronPython.Runtime;
using Karta;
using Maperitive;
using Microsoft.Scripting.Runtime;
using TreasureChest;

namespace maperipy {
  /// <summary>
  /// Palette containing colors mapped to identifiers.
  /// </summary>
  [System.CodeDom.Compiler.GeneratedCodeAttribute("python", "1.0")]
  public class ColorPalette {
    Dictionary<string, Color> colors = new Dictionary<string, Color>();

    /// <summary>
    /// Gets/sets a color identified by a color id.
    /// </summary>
    /// <param name="color_id">Color identifier</param>
    /// <returns>Color</returns>
    public Color this[string color_id] {
      get {
        PythonHelper.LookupAssert(colors.ContainsKey(color_id), "Color '{0}' is not in the palette.", color_id);
        return colors[color_id];
      }
      set {
        colors[color_id] = value;
      }
    }

    /// <summary>
    /// Converts this color palette to a grayscale color palette.
    /// </summary>
    /// <returns>grayscale color palette</returns>
    public ColorPalette to_grayscale() {
      var newPalette = new ColorPalette();
      foreach (var color in colors) {
        newPalette.colors[color.Key] = color.Value.to_grayscale();
      }
      return newPalette;
    }
  }
}
