using IronPython.Runtime;
using Maperitive;
using Microsoft.Scripting.Runtime;
using Brejc.OsmLibrary.Properties;
using TreasureChest;
using System.Net;

namespace maperipy {
  /// <summary>
  /// Network credentials.
  /// </summary>
  [System.CodeDom.Compiler.GeneratedCodeAttribute("python", "1.0")]
  public class Credentials {
    /// <summary>
    /// Username.
    /// </summary>
    public string username {
      get; set;
    }
    /// <summary>
    /// Password.
    /// </summary>
    public string password {
      get; set;
    }
    [MaperipyDocsIgnore]
    public ICredentials ToNativeCredentials() {
      if (!string.IsNullOrEmpty(username)) {
        return new NetworkCredential(username, password);
      }
      return null;
    }
  }
}
