// Stand-in for the missing Karta map engine: the scripting parameters commands share (file set, bounds, mouse position, layer index).
using System;
using Brejc.MapProjections;
using Brejc.Common.FileSystem;
using Brejc.Geometry;
using Karta.MapControlling;

namespace Karta.Scripting.Parameters
{
    public abstract class ScriptingParameterBase<T>
    {
        private T value;

        /// <summary>Raised when the value is set or reset.</summary>
        public event EventHandler ValueChanged;

        public bool IsExplicitlySet { get; private set; }

        public virtual T FetchValue()
        {
            return this.value;
        }

        public void SetValue(T value)
        {
            this.value = value;
            this.IsExplicitlySet = true;
            this.RaiseValueChanged();
        }

        public void ResetValue()
        {
            this.value = default(T);
            this.IsExplicitlySet = false;
            this.RaiseValueChanged();
        }

        private void RaiseValueChanged()
        {
            if (this.ValueChanged != null)
            {
                this.ValueChanged(this, EventArgs.Empty);
            }
        }
    }

    public class FileSetScriptingParameter
    {
        private readonly FileSet fileSet = new FileSet();

        public FileSet FileSet
        {
            get { return this.fileSet; }
        }
    }

    public class GeometryBoundsScriptingParameter : ScriptingParameterBase<IGeometryBounds>
    {
        private readonly IMainMapContext mainMapContext;

        public GeometryBoundsScriptingParameter(IMainMapContext mainMapContext)
        {
            this.mainMapContext = mainMapContext;
        }

        public IGeometryBounds FetchGeometryBounds()
        {
            if (this.IsExplicitlySet)
            {
                return this.FetchValue();
            }

            return this.mainMapContext.MainMap.MapProjection.GetMapClippingBounds();
        }
    }

    public class PrintingBoundsScriptingParameter : ScriptingParameterBase<IPrintingBounds>
    {
        private readonly IMainMapContext mainMapContext;

        public PrintingBoundsScriptingParameter(IMainMapContext mainMapContext)
        {
            this.mainMapContext = mainMapContext;
        }

        public IPrintingBounds FetchPrintingBounds()
        {
            if (this.IsExplicitlySet)
            {
                return this.FetchValue();
            }

            return this.mainMapContext.MainMap.MapProjection.CreatePrintingBounds();
        }
    }

    public class MousePositionScriptingParameter : ScriptingParameterBase<MousePosition>
    {
    }

    public interface IMapDataLayerRegistryParameter
    {
        void SetValue(int value);

        void ResetValue();
    }

    public class MapDataLayerRegistryParameter : ScriptingParameterBase<int>, IMapDataLayerRegistryParameter
    {
    }
}
