using IronPython.Runtime;
using Maperitive;
using Microsoft.Scripting.Runtime;
using TreasureChest;
using Brejc.OsmLibrary;

namespace maperipy {
  /// <summary>
  /// Base class for bitmappers which are used for creating custom bitmaps and icons.
  /// Do not inherit this abstract class directly, always inherit either AlphaChannelBitmapper or MonochromeBitmapper.
  /// </summary>
  [System.CodeDom.Compiler.GeneratedCodeAttribute("python", "1.0")]
  abstract public class Bitmapper {
  }

  /// <summary>
  /// <para>Bitmapper for producing bitmaps containing alpha (opacity) channel.
  /// For more information about bitmappers see <a href="http://wiki.openstreetmap.org/wiki/Maperitive/Documentation/Scripting_Extensions#Bitmappers">bitmapper wiki page</a>.</para>
  /// 
  /// <para>This bitmapper always produces bitmaps in 32bit for ARGB format. For images having opaque areas (or layers) with monochrome color use MonochromeBitmapper, 
  /// which is also much faster and produces bitmaps with smaller memory footprint.</para>
  /// </summary>
  [System.CodeDom.Compiler.GeneratedCodeAttribute("python", "1.0")]
  public class AlphaChannelBitmapper : Bitmapper {
  }
}
