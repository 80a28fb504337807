// Stand-in for the missing Brejc.Cartography library: the map viewport (the view's size in logical and scaled pixels).

namespace Brejc.Cartography
{
    public interface IMapViewport
    {
        // The logical position of the view's top-left corner.
        float X { get; }

        float Y { get; }

        float LogicalWidth { get; }

        float LogicalHeight { get; }

        // Device pixels per logical pixel.
        float RenderingScale { get; }

        float ScaledWidth { get; }

        float ScaledHeight { get; }
    }

    public static class MapViewportExtensions
    {
        public static float LogicalCenterX(this IMapViewport viewport)
        {
            return viewport.X + viewport.LogicalWidth / 2;
        }

        public static float LogicalCenterY(this IMapViewport viewport)
        {
            return viewport.Y + viewport.LogicalHeight / 2;
        }
    }

    // A viewport with no control behind it: the console's view and the views of exported maps.
    public class VirtualMapViewport : IMapViewport
    {
        private float logicalWidth;
        private float logicalHeight;
        private readonly float renderingScale;

        public VirtualMapViewport(int width, int height)
            : this(width, height, 1)
        {
        }

        public VirtualMapViewport(float logicalWidth, float logicalHeight, float renderingScale)
        {
            this.logicalWidth = logicalWidth;
            this.logicalHeight = logicalHeight;
            this.renderingScale = renderingScale;
        }

        public float X
        {
            get { return 0; }
        }

        public float Y
        {
            get { return 0; }
        }

        public float LogicalWidth
        {
            get { return this.logicalWidth; }
        }

        public float LogicalHeight
        {
            get { return this.logicalHeight; }
        }

        public float RenderingScale
        {
            get { return this.renderingScale; }
        }

        public float ScaledWidth
        {
            get { return this.logicalWidth * this.renderingScale; }
        }

        public float ScaledHeight
        {
            get { return this.logicalHeight * this.renderingScale; }
        }

        public void Resize(int width, int height)
        {
            this.logicalWidth = width;
            this.logicalHeight = height;
        }
    }
}
