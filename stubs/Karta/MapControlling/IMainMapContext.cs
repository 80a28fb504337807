// Stand-in for the missing Karta map engine: the main map context, the touch screen and the map display controller.
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Brejc.Geometry;

namespace Karta.MapControlling
{
    public interface IMainMapContext
    {
        IMap MainMap { get; }

        bool IsMainMapAssigned { get; }

        void AssignMainMap(IMap map);
    }

    public class MainMapContext : IMainMapContext
    {
        private IMap mainMap;

        public IMap MainMap
        {
            get { return this.mainMap; }
        }

        public bool IsMainMapAssigned
        {
            get { return this.mainMap != null; }
        }

        public void AssignMainMap(IMap map)
        {
            this.mainMap = map;
        }
    }

    public struct MousePosition
    {
        public MousePosition(float x, float y)
            : this()
        {
            this.X = x;
            this.Y = y;
        }

        public float X { get; private set; }

        public float Y { get; private set; }

        public PointF2 ToGeometryPoint()
        {
            return new PointF2(this.X, this.Y);
        }
    }

    public interface ITouchScreen
    {
        MousePosition CurrentMousePosition { get; }
    }

    public interface IMapDisplayController
    {
        bool IsMapElementSelectedAndHovering { get; }

        ITouchableMapElement SelectedMapElement { get; }

        void SelectMapElement(ITouchableMapElement element);

        void RaiseRightMouseClickEvent();
    }

    public interface IMapContextMenu
    {
        event EventHandler<CancelEventArgs> TouchScreenContextMenuOpening;

        ContextMenuStrip ContextMenuElement { get; }
    }
}
