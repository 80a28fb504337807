using System;
using System.CodeDom.Compiler;

using IronPython.Runtime;
using Microsoft.Scripting;
using Microsoft.Scripting.Runtime;

namespace maperipy
{
[GeneratedCode("python", "1.0")]
public struct MapPosition
{
    public MapPosition(double x, double y, double zoom)
    {
        _x = x;
        _y = y;
        _zoom = zoom;
    }

    /// <summary>
    ///
    /// </summary> <value>x as a double</value>
    public double x
    {
        get
        {
            return _x;
        }
    }

    /// <summary>
    ///
    /// </summary> <value>y as a double</value>
    public double y
    {
        get
        {
            return _y;
        }
    }

    /// <summary>
    ///
    /// </summary> <value>zoom as a double</value>
    public double zoom
    {
        get
        {
            return _zoom;
        }
    }

    // Private fields

    private double _x;
    private double _y;
    private double _zoom;

    #region Type conversions

    #endregion
}
}
