using System;
using System.CodeDom.Compiler;

using Microsoft.Scripting;
using Microsoft.Scripting.Runtime;
using Brejc.Geometry;
using Brejc.MapProjections;
using Maperitive;

namespace maperipy
{
/// <summary>
/// Map source.
/// </summary>
[GeneratedCode("python", "1.0")]
public class MapLayer : IDisposable
{
    #region Public properties

    public virtual string layer_type
    {
        get
        {
            return String.Empty;
        }
    }

    public BoundingBox bounding_box
    {
        get
        {
            var mapSourceBbox = Layer.BoundingBox;
            if (mapSourceBbox != null)
            {
                return new BoundingBox(mapSourceBbox);
            }
            return new BoundingBox(0, double.MinValue, double.MinValue, double.MaxValue, double.MaxValue);
        }
    }

    /// <summary>
    /// The attribution text.
    /// </summary>
    ///
    /// <remarks>
    /// Attribution text is displayed in the lower lefthand corner of the map.
    /// </remarks> <value>attribution as a string</value>
    public string attribution
    {
        get
        {
            return Layer.AttributionText;
        }
        set
        {
            Layer.AttributionText = value;
        }
    }

    /// <summary>
    /// Specifies whether layer is visible.
    /// </summary> <value></value>
    public bool visible
    {
        get
        {
            return Layer.IsVisible;
        }
        set
        {
            Layer.IsVisible = value;
        }
    }

    public Karta.IMapDataLayer Layer
    {
        get { return layer; }
        protected set { layer = value; }
    }

    #endregion

    #region Public methods

    /// <summary>
    /// Reloads map source.
    /// </summary>
    ///
    /// <remarks>
    /// Runs updating process for live OSM sources. This involves downloading fresh data, and rendering it again.
    /// </remarks>
    public void reload()
    {
        if (Layer.IsReloadable)
        {
            Layer.Reload(App.TaskExecutionContext);
        }
    }
    
    #endregion

    #region Internal members
    
    // Private fields

    private bool disposed;

    protected virtual void Dispose(bool disposing)
    {
        if (!this.disposed)
        {
            if (disposing)
            {
                DisposeOfManagedResources();
            }

            disposed = true;
        }
    }

    private Karta.IMapDataLayer layer;

    #endregion

    #region Constructors and initializers

    internal MapLayer(Karta.IMapDataLayer layer)
    {
        this.layer = layer;
    }

    internal MapLayer()
    {
    }

    #endregion

    #region Type conversions

    #endregion

    protected virtual void DisposeOfManagedResources()
    {
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }
}

}
