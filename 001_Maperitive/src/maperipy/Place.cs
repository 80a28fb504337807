using System.CodeDom.Compiler;

namespace maperipy {
  [GeneratedCodeAttribute("python", "1.0")]
  public class Place {
    private readonly Point _location;
    private readonly string _name;
  
  
    public Place(Point location, string name) {
      _location = location;
      _name = name;
    }
  
    #region Properties

    public Point location { get { return _location; } }

    public string name { get { return _name; } }
    #endregion
  }
}
