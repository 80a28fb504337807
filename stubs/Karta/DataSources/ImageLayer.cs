// Stand-in for the missing Karta map engine: a georeferenced image as a map data source and layer.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using Brejc.Cartography.AutoLabelPlacement;
using Brejc.Common.Tasks;
using Brejc.Geometry;
using Brejc.Rasters;

namespace Karta.DataSources
{
    public class ImageMapDataSource : IMapDataSource
    {
        private readonly IBitmapRaster raster;

        public ImageMapDataSource(IBitmapRaster raster)
        {
            this.raster = raster;
        }

        public BoundingBox BoundingBox
        {
            get { return this.raster.RasterBbox; }
        }

        public IMapDataLayer CreateLayer()
        {
            return new ImageLayer(this.raster);
        }

        /// <summary>
        /// Saves the image with its .georef file, so that load-image can read it back.
        /// </summary>
        public void Save(string fileName, IList<string> savedFiles)
        {
            new BitmapRasterFileSaver().Save(this.raster, fileName, new BitmapFileSaveSettings(), savedFiles);
            BitmapRasterFileLoader.WriteGeoref(fileName, new BitmapGeorefData { Srid = this.raster.Srid, Origin = this.raster.Origin, CellWidth = this.raster.CellWidth, CellHeight = this.raster.CellHeight });
            savedFiles.Add(fileName + ".georef");
        }
    }

    public class ImageLayer : MapDataLayerBase, IFileBased
    {
        private readonly IBitmapRaster raster;
        private string fileName;

        public ImageLayer(IBitmapRaster raster)
        {
            this.raster = raster;
            this.Opacity = 1;
        }

        public event EventHandler<FileBasedSavedEventArgs> Saved;

        public bool DrawInBackground { get; set; }

        public double Opacity { get; set; }

        public string FileName
        {
            get { return this.fileName ?? this.raster.FileName; }
            set { this.fileName = value; }
        }

        public bool IsSaved
        {
            get { return this.FileName != null; }
        }

        public override BoundingBox BoundingBox
        {
            get { return this.raster.RasterBbox; }
        }

        public override string Description
        {
            get { return "image"; }
        }

        public override bool IsSystem
        {
            get { return false; }
        }

        public override bool IsReloadable
        {
            get { return false; }
        }

        public override bool UsesWeb
        {
            get { return false; }
        }

        public override void Reload(ITaskExecutionContext taskExecutionContext)
        {
            throw new NotSupportedException();
        }

        public void Save(string fileName, IList<string> savedFiles)
        {
            new ImageMapDataSource(this.raster).Save(fileName, savedFiles);
            this.FileName = fileName;
            if (this.Saved != null)
            {
                this.Saved(this, new FileBasedSavedEventArgs(this));
            }
        }

        public override void RegisterPaintingSlots(IMapPaintingSlotsRegistry mapPaintingSlotsRegistry)
        {
            mapPaintingSlotsRegistry.RegisterSlot("image", new BitmapPaintableElement(this.raster, this.Opacity, this.LayerId), this.DrawInBackground ? -1000 : 200, 0, false, this.LayerId);
        }

        public override IMapDataLayer CloneLayer()
        {
            ImageLayer clone = new ImageLayer(this.raster);
            clone.LayerId = this.LayerId;
            clone.DrawInBackground = this.DrawInBackground;
            clone.Opacity = this.Opacity;
            clone.FileName = this.FileName;
            clone.IsVisible = this.IsVisible;
            return clone;
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "image '{0}'", Path.GetFileName(this.FileName));
        }
    }

    /// <summary>
    /// Paints a georeferenced bitmap where its bounding box falls on the view.
    /// </summary>
    public class BitmapPaintableElement : IPaintableMapElement
    {
        private readonly IBitmapRaster raster;
        private readonly double opacity;
        private readonly int ownerLayerId;

        public BitmapPaintableElement(IBitmapRaster raster, double opacity, int ownerLayerId)
        {
            this.raster = raster;
            this.opacity = opacity;
            this.ownerLayerId = ownerLayerId;
        }

        public int OwnerLayerId
        {
            get { return this.ownerLayerId; }
        }

        public void Paint(IMapRenderingContext context)
        {
            BoundingBox bbox = this.raster.RasterBbox;
            var projection = context.MapProjection.GetProjectionForSrid(bbox.Srid);
            PointF2 a = projection.Project(new PointD2(bbox.Bounds.MinX, bbox.Bounds.MaxY));
            PointF2 b = projection.Project(new PointD2(bbox.Bounds.MaxX, bbox.Bounds.MinY));
            IBitmapRaster drawn = this.opacity >= 1 ? this.raster : Faded(this.raster, (float)Math.Max(0, this.opacity));
            context.Painter.DrawBitmap(drawn, Math.Min(a.X, b.X), Math.Min(a.Y, b.Y), Math.Abs(b.X - a.X), Math.Abs(b.Y - a.Y));
        }

        private static IBitmapRaster Faded(IBitmapRaster raster, float opacity)
        {
            Bitmap faded = new Bitmap(raster.Bitmap.Width, raster.Bitmap.Height);
            using (Graphics graphics = Graphics.FromImage(faded))
            using (ImageAttributes attributes = new ImageAttributes())
            {
                attributes.SetColorMatrix(new ColorMatrix { Matrix33 = opacity });
                graphics.DrawImage(raster.Bitmap, new Rectangle(0, 0, faded.Width, faded.Height), 0, 0, faded.Width, faded.Height, GraphicsUnit.Pixel, attributes);
            }

            BitmapGeorefData georef = new BitmapGeorefData { Srid = raster.Srid, Origin = raster.Origin, CellWidth = raster.CellWidth, CellHeight = raster.CellHeight };
            return new BitmapRaster(faded, georef, raster.FileName);
        }

        public void CollectLabels(LabelPlacementProblem labels, IMapRenderingContext context)
        {
        }

        public void PaintLabels(LabelPlacementSolution labels, IMapRenderingContext context)
        {
        }

        public IPaintableMapElement CloneElementForRendering()
        {
            return this;
        }
    }
}
