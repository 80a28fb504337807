// Stand-in for the missing Deska framework: the value types of the Texo widget abstraction.
namespace Deska.Texo
{
    public struct Padding
    {
        private readonly int left;
        private readonly int top;
        private readonly int right;
        private readonly int bottom;

        public Padding(int left, int top, int right, int bottom)
        {
            this.left = left;
            this.top = top;
            this.right = right;
            this.bottom = bottom;
        }

        public int Left
        {
            get { return this.left; }
        }

        public int Top
        {
            get { return this.top; }
        }

        public int Right
        {
            get { return this.right; }
        }

        public int Bottom
        {
            get { return this.bottom; }
        }
    }

    public enum DockMode
    {
        None,
        Top,
        Bottom,
        Left,
        Right,
        Fill,
    }

    public enum ContentAlignment
    {
        TopLeft,
        TopCenter,
        TopRight,
        MiddleLeft,
        MiddleCenter,
        MiddleRight,
        BottomLeft,
        BottomCenter,
        BottomRight,
    }
}
