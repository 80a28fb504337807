using System;
using System.Diagnostics;
using System.Drawing;
using IronPython.Runtime;
using Maperitive;
using Microsoft.Scripting.Runtime;
using TreasureChest;
using Brejc.Geometry;
using System.Globalization;

namespace maperipy {
  /// <summary>
  /// View point with x and y coordinates.
  /// </summary>
  [System.CodeDom.Compiler.GeneratedCodeAttribute("python", "1.0")]
  [DebuggerDisplay("{_x},{_y}")]
  public struct ViewPoint : IEquatable<ViewPoint> {
    private float _x;
    private float _y;

    /// <summary>
    /// Constructs view point.
    /// </summary>
    /// <param name="x">x coordinate</param>
    /// <param name="y">y coordinate</param>
    public ViewPoint(float x, float y) {
      _x = x;
      _y = y;
    }

    /// <summary>
    /// Constructs view point.
    /// </summary>
    /// <param name="pointF2">PointF</param>
    [MaperipyDocsIgnore]
    public ViewPoint(IPointF2 pointF2) {
      _x = pointF2.X;
      _y = pointF2.Y;
    }

    /// <summary>
    /// Gets x coordinate.
    /// </summary>
    public float x {
      get {
        return _x;
      }
    }

    /// <summary>
    /// Gets y coordinate.
    /// </summary>
    public float y {
      get {
        return _y;
      }
    }

    /// <summary>
    /// Compares two view points for equality.
    /// </summary>
    /// <param name="obj">other view point</param>
    /// <returns>True if view points are equal</returns>
    public override bool Equals(object obj) {
      if (!(obj is ViewPoint)) {
        return false;
      }
      ViewPoint other = (ViewPoint)obj;
      return this.x.Equals(other._x) && this.y.Equals(other._y);
    }

    /// <summary>
    /// Compares two view points for equality.
    /// </summary>
    /// <param name="other">other view point</param>
    /// <returns>True if view points are equal</returns>
    public bool Equals(ViewPoint other) {
      return this.x.Equals(other._x) && this.y.Equals(other._y);
    }

    /// <summary>
    /// Calculates hash code.
    /// </summary>
    public override int GetHashCode() {
      return this.x.GetHashCode() ^ this.y.GetHashCode();
    }

    /// <summary>
    /// Returns string representation of the object.
    /// </summary>
    public override string ToString() {
      return string.Format(CultureInfo.InvariantCulture, "({0},{1})", _x, _y);
    }

    public PointF2 ToPointF2() {
      return new PointF2(_x, _y);
    }
  }
}
