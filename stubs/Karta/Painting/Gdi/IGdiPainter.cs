// Stand-in for the missing Karta renderer: the System.Drawing painter and its named off-screen buffers.
using System.Drawing;

namespace Karta.Painting.Gdi
{
    public interface IGdiPainter : IPainter
    {
        bool HasBuffer(string bufferName);

        PaintingBuffer GetBuffer(string bufferName);
    }

    public class PaintingBuffer
    {
        public PaintingBuffer(string name, Bitmap bitmap)
        {
            this.Name = name;
            this.Bitmap = bitmap;
        }

        public string Name { get; private set; }

        public Bitmap Bitmap { get; private set; }
    }
}
