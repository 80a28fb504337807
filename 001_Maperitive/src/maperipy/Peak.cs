using System.CodeDom.Compiler;

namespace maperipy {
  [GeneratedCodeAttribute("python", "1.0")]
  public class Peak {
    private readonly Point _location;
    private readonly string _name;
    private readonly double? _elevation;
  
  
    public Peak(Point location, string name, double? elevation) {
      _location = location;
      _name = name;
      _elevation = elevation;
    }
  
    #region Properties

    public Point location { get { return _location; } }

    public string name { get { return _name; } }

    public double? elevation { get { return _elevation; } }
    #endregion
  }
}
