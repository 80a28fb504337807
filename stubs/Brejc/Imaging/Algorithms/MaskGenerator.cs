// Stand-in for the missing Brejc.Imaging library: a placement mask made of the painted (non-transparent) pixels of a bitmap.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using Brejc.Rasters;

namespace Brejc.Imaging.Algorithms
{
    public class BitmapRasterMask : IRasterMask
    {
        private readonly bool[] masked;
        private readonly int width;
        private readonly int height;
        private readonly double scale;

        public BitmapRasterMask(bool[] masked, int width, int height, double scale)
        {
            this.masked = masked;
            this.width = width;
            this.height = height;
            this.scale = scale;
        }

        /// <summary>
        /// Tells whether the point (in view units; the bitmap has scale pixels per unit) lies on a painted pixel.
        /// </summary>
        public bool IsMasked(double x, double y)
        {
            int px = (int)Math.Floor(x * this.scale);
            int py = (int)Math.Floor(y * this.scale);
            return px >= 0 && py >= 0 && px < this.width && py < this.height && this.masked[(py * this.width) + px];
        }
    }

    public class MaskGenerator
    {
        public IRasterMask GenerateMaskFromBitmap(Bitmap bitmap, double renderingScale, int maxDegreeOfParallelism)
        {
            int width = bitmap.Width;
            int height = bitmap.Height;
            int[] pixels = new int[width * height];
            BitmapData data = bitmap.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
            for (int row = 0; row < height; row++)
            {
                Marshal.Copy(data.Scan0 + (row * data.Stride), pixels, row * width, width);
            }

            bitmap.UnlockBits(data);
            bool[] masked = new bool[pixels.Length];
            for (int i = 0; i < pixels.Length; i++)
            {
                masked[i] = ((pixels[i] >> 24) & 0xff) != 0;
            }

            return new BitmapRasterMask(masked, width, height, renderingScale);
        }
    }
}
