// Stand-in for the missing Karta renderer: the ellipse shape (circles drawn by maperipy).
namespace Karta.Painting.Shapes
{
    public class EllipseShape : IShape
    {
        public EllipseShape(float centerX, float centerY, float radius)
            : this(centerX, centerY, radius, radius)
        {
        }

        public EllipseShape(float centerX, float centerY, float radiusX, float radiusY)
        {
            this.CenterX = centerX;
            this.CenterY = centerY;
            this.RadiusX = radiusX;
            this.RadiusY = radiusY;
        }

        public float CenterX { get; private set; }

        public float CenterY { get; private set; }

        public float RadiusX { get; private set; }

        public float RadiusY { get; private set; }
    }
}
