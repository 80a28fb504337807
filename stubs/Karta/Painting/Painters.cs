// Stand-in for the missing Karta renderer: the painter factory and registry, the bitmap manager and the text measurer.
using System;
using System.Collections.Generic;
using System.Drawing;
using Brejc.Cartography;
using Brejc.Rasters;
using Karta.Painting.DocPainting;
using Karta.Painting.Gdi;

namespace Karta.Painting
{
    public class PainterFactory : IPainterFactory
    {
        public IMapPaintDocPainter CreateMapPaintDocPainter()
        {
            return new MapPaintDocPainter();
        }

        public void Destroy(object component)
        {
            IDisposable disposable = component as IDisposable;
            if (disposable != null)
            {
                disposable.Dispose();
            }
        }
    }

    // The graphics engines set-gfx-engine can choose; all of them paint with System.Drawing here.
    public class PainterRegistry : IPainterRegistry
    {
        private readonly Dictionary<string, IPainter> painters = new Dictionary<string, IPainter>(StringComparer.OrdinalIgnoreCase);

        public PainterRegistry()
        {
            IPainter gdiPainter = new GdiPainter(new Bitmap(1, 1), 1, 0, 0);
            this.painters.Add("gdi", gdiPainter);
            this.painters.Add("gdi+", gdiPainter);
            this.painters.Add("gdiplus", gdiPainter);
        }

        public bool HasPainter(string painterName)
        {
            return painterName != null && this.painters.ContainsKey(painterName);
        }

        public IPainter GetPainter(string painterName)
        {
            return this.painters[painterName];
        }
    }

    public class BitmapManager : IBitmapManager
    {
        public BitmapManager()
        {
            this.BitmapFileLoader = new BitmapRasterFileLoader();
        }

        public IBitmapRasterFileLoader BitmapFileLoader { get; set; }
    }

    public class TextFormatterFactory : ITextFormatterFactory
    {
        private readonly Graphics graphics = Graphics.FromImage(new Bitmap(1, 1));

        public SizeF MeasureText(string text, PaintStyling style, float maxWidth)
        {
            lock (GdiPainter.TextLock)
            {
                using (Font font = GdiPainter.CreateFont(style))
                {
                    return this.graphics.MeasureString(text, font, maxWidth >= 100000 ? 100000 : (int)Math.Max(1, maxWidth));
                }
            }
        }
    }
}
