// Stand-in for the missing Karta renderer: painting enums (values line up with maperipy's enums, which are cast to these).
namespace Karta.Painting
{
    public enum PaintOperation
    {
        Outline = 0,
        Fill = 1,
        Both = 2,
    }

    public enum LineCap
    {
        Flat = 0,
        Round = 1,
        Square = 2,
    }

    public enum LineJoin
    {
        Bevel = 0,
        Miter = 1,
        Round = 2,
    }

    public enum DashStyle
    {
        None = 0,
        Solid = 1,
        Dash = 2,
        Dot = 3,
        DashDot = 4,
        DashDotDot = 5,
    }
}
