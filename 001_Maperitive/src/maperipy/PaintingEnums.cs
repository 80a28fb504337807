// maperipy painting enums (values equal to the Karta enums they are cast to and from) and the zoom-dependent value interface.
namespace maperipy
{
    public enum PaintOperation
    {
        OUTLINE = 0,
        FILL = 1,
        BOTH = 2
    }

    /// <summary>
    /// Values must keep matching Karta.Alignment, because conversion is a plain numeric cast.
    /// </summary>
    public enum Alignment
    {
        NEAR = 0,
        CENTER = 1,
        FAR = 2
    }

    /// <summary>
    /// Numbers must match Karta.Painting.LineCap, since PaintStyle casts both ways.
    /// </summary>
    public enum LineCap
    {
        NONE = 0,
        ROUND = 1,
        SQUARE = 2
    }

    public enum LineJoin
    {
        BEVEL = 0,
        MITER = 1,
        ROUND = 2
    }

    public enum PaperOrientation
    {
        PORTRAIT = 0,
        LANDSCAPE = 1
    }

    public interface Zoomable
    {
        double calc(PaintingContext context);
    }
}
