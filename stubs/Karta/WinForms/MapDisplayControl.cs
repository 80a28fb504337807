// Stand-in for the missing Karta map engine: the Windows Forms control that shows the main map (paints it, pans by dragging, zooms by the wheel).
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Brejc.Cartography;
using Brejc.Geometry;
using Brejc.MapProjections;
using Karta.MapControlling;
using Karta.MapPainting;
using Karta.Painting.Gdi;
using Karta.Scripting.Parameters;

namespace Karta.WinForms
{
    public class MapDisplayControl : UserControl, IMapViewport, IMapDisplay, ITouchScreen, IMapContextMenu
    {
        private readonly IMainMapContext mainMapContext;
        private readonly IMapPainter mapPainter;
        private readonly ContextMenuStrip contextMenuElement = new ContextMenuStrip();
        private readonly GeometryBoundsScriptingParameter geometryBounds;
        private readonly PrintingBoundsScriptingParameter printingBounds;
        private Map subscribedMap;
        private Point? dragStart;

        public MapDisplayControl(IMainMapContext mainMapContext, IMapPainter mapPainter, GeometryBoundsScriptingParameter geometryBounds, PrintingBoundsScriptingParameter printingBounds)
        {
            this.mainMapContext = mainMapContext;
            this.mapPainter = mapPainter;
            this.geometryBounds = geometryBounds;
            this.printingBounds = printingBounds;
            geometryBounds.ValueChanged += (s, e) => this.RefreshDisplay();
            printingBounds.ValueChanged += (s, e) => this.RefreshDisplay();
            this.DoubleBuffered = true;
            this.Dock = DockStyle.Fill;
            this.ContextMenuStrip = this.contextMenuElement;
            this.contextMenuElement.Opening += (s, e) =>
            {
                if (this.TouchScreenContextMenuOpening != null)
                {
                    this.TouchScreenContextMenuOpening(this, e);
                }
            };
        }

        public event EventHandler<CancelEventArgs> TouchScreenContextMenuOpening;

        public ContextMenuStrip ContextMenuElement
        {
            get { return this.contextMenuElement; }
        }

        public MousePosition CurrentMousePosition
        {
            get
            {
                Point p = this.PointToClient(Control.MousePosition);
                return new MousePosition(p.X, p.Y);
            }
        }

        float IMapViewport.X
        {
            get { return 0; }
        }

        float IMapViewport.Y
        {
            get { return 0; }
        }

        public float LogicalWidth
        {
            get { return Math.Max(1, this.ClientSize.Width); }
        }

        public float LogicalHeight
        {
            get { return Math.Max(1, this.ClientSize.Height); }
        }

        public float RenderingScale
        {
            get { return 1; }
        }

        public float ScaledWidth
        {
            get { return this.LogicalWidth; }
        }

        public float ScaledHeight
        {
            get { return this.LogicalHeight; }
        }

        public void RefreshDisplay()
        {
            if (this.IsHandleCreated)
            {
                this.BeginInvoke(new Action(this.Invalidate));
            }
        }

        public void SetMapPainter(string graphicsEngine)
        {
            this.RefreshDisplay();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            IMap map = this.mainMapContext.IsMainMapAssigned ? this.mainMapContext.MainMap : null;
            if (map == null)
            {
                return;
            }

            this.SubscribeTo(map as Map);
            if (map.PaintingSuspended)
            {
                return;
            }

            using (Bitmap bitmap = new Bitmap((int)this.LogicalWidth, (int)this.LogicalHeight))
            {
                using (GdiPainter painter = new GdiPainter(bitmap, 1, 0, 0))
                {
                    this.mapPainter.PaintMap(map, painter, null, new MapRenderingSettings());
                }

                e.Graphics.DrawImage(bitmap, 0, 0);
            }

            DrawPlacedBounds(e.Graphics, map, this.geometryBounds.IsExplicitlySet ? this.geometryBounds : null, Color.Blue);
            DrawPlacedBounds(e.Graphics, map, this.printingBounds.IsExplicitlySet ? this.printingBounds.FetchValue() : null, Color.Red);
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            this.Invalidate();
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            this.Focus();
            if (e.Button == MouseButtons.Left)
            {
                this.dragStart = e.Location;
            }
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            if (this.dragStart.HasValue && this.mainMapContext.IsMainMapAssigned)
            {
                float dx = this.dragStart.Value.X - e.X;
                float dy = this.dragStart.Value.Y - e.Y;
                if (dx != 0 || dy != 0)
                {
                    this.mainMapContext.MainMap.MapProjection.CreateNavigator().MoveByScreen(dx / this.LogicalWidth, dy / this.LogicalHeight);
                }
            }

            this.dragStart = null;
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            base.OnMouseWheel(e);
            if (this.mainMapContext.IsMainMapAssigned)
            {
                IMapProjectionSystem projection = this.mainMapContext.MainMap.MapProjection;
                projection.CreateNavigator().SetZoom(projection.Observer.GetZoom() + (e.Delta > 0 ? 1 : -1));
            }
        }

        // Draws the geometry or printing bounds set on the map as a plain outline.
        private static void DrawPlacedBounds(Graphics graphics, IMap map, object boundsObject, Color color)
        {
            ITouchableMapElement element = boundsObject != null ? map.FindMapElementRepresentingObject(boundsObject) : null;
            if (element == null)
            {
                return;
            }

            IGeometryBounds bounds = element.ElementGeoBounds;
            IMapProjection projection = map.MapProjection.GetProjectionForSrid(bounds.Srid);
            Bounds2 area = bounds.BoundingRectangle.Bounds;
            PointF2 topLeft = projection.Project(new PointD2(area.MinX, area.MaxY));
            PointF2 bottomRight = projection.Project(new PointD2(area.MaxX, area.MinY));
            using (Pen pen = new Pen(color, 2))
            {
                graphics.DrawRectangle(pen, topLeft.X, topLeft.Y, bottomRight.X - topLeft.X, bottomRight.Y - topLeft.Y);
            }
        }

        private void SubscribeTo(Map map)
        {
            if (map != null && map != this.subscribedMap)
            {
                this.subscribedMap = map;
                map.MapChanged += (s, e) => this.RefreshDisplay();
            }
        }
    }
}
