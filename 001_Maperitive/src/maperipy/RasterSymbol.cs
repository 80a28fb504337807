using System;
using System.Collections.Generic;
using System.CodeDom.Compiler;

using Microsoft.Scripting;
using Microsoft.Scripting.Runtime;
using Brejc.Cartography.AutoLabelPlacement;
using Brejc.Rasters;
using maperipy.Internal;

namespace maperipy
{
[GeneratedCode("python", "1.0")]
public class RasterSymbol : Symbol
{
    #region Public properties

    public override BoundingBox bounding_box
    {
        get
        {
            var bbox = new BoundingBox(srid);
            lock (this)
            {
                foreach (var element in elements)
                {
                    bbox.extend_with(element.bounding_box);
                }
            }
            return bbox;
        }
    }

    #endregion

    #region Public methods

    public RasterSymbol add(Bitmap element)
    {
        AssertCorrectSrid(element.srid);
        lock (this)
        {
            elements.Add(element);
            return this;
        }
    }
    
    public void clear()
    {
        lock(this)
        {
            foreach (var element in elements)
            {
                element.Dispose();
            }
            elements.Clear();
        }
    }

    public override Symbol clone_for_rendering()
    {
        RasterSymbol symbol = new RasterSymbol(name, srid);

        CopyToClone(symbol);
        lock (this)
        {
            symbol.elements = new List<Bitmap>(elements);
        }
        symbol._style = _style.clone();
        symbol.cloned = true;
        return symbol;
    }

    public override void paint(PaintingContext context)
    {
        if (context.high_speed)
        {
            return;
        }
        context.set_style(_style);
        MapProjection projection = context.get_projection(srid);
        lock (this)
        {
            foreach (var element in elements)
            {
                if (projection.is_visible(element.bounding_box))
                {
                    PaintBitmap(context, projection, element);
                }
            }
        }
    }

    public override void collect_labels(LabelPlacementProblem labels, PaintingContext context)
    {
        // No labels are collected for surface symbols.
    }

    public override void paint_labels(LabelPlacementSolution labels, PaintingContext context)
    {
        // No labels are drawn for surface symbols.
    }

    public override void register_painting_slots(PaintingSlots paintingSlots)
    {
        // Register in middle clipping slot.
        paintingSlots.add_slot(this, paint_cycle, 0, false);
    }

    #endregion

    public RasterSymbol(int srid)
        : base(srid)
    {
        this.paint_cycle = 500;
    }

    public RasterSymbol(string name, int srid)
        : base(name, srid)
    {
        this.paint_cycle = 500;
    }

    #region Internal members

    // Private methods

    protected override void DisposeOfManagedResources()
    {
        if (!this.cloned)
        {
            clear();
        }
    }

    private static void PaintBitmap(PaintingContext context, MapProjection proj, Bitmap element)
    {
        lock (element)
        {
            IBitmapRaster raster = element.NativeBitmapRaster;
            if (!proj.is_visible(element.bounding_box))
            {
                return;
            }
            // Leftmost cell has its origin at x i.e. cell bounding box has x - raster.CellWidth/2 as left boundary.
            // Cell bounding box is symmetrically around the origin point.
            // Raster "bounding box" ends at the right boundary of the rightmost cell.
            var gLB = new Point(raster.Origin.X - raster.CellWidth/2, raster.Origin.Y - raster.CellHeight/2);
            var gRT = new Point(gLB.x+raster.CellWidth*raster.RasterWidth, gLB.y+raster.CellHeight*raster.RasterHeight);
            var lLB = proj.project(gLB);
            var lRT = proj.project(gRT);

            context.draw_bitmap(element, lLB.x, lLB.y, lRT.x - lLB.x + 1, lRT.y - lLB.y + 1);
        }
    }

    #endregion

    #region Type conversions

    #endregion

    private bool cloned;

    private List<maperipy.Bitmap> elements = new System.Collections.Generic.List<maperipy.Bitmap>();

    private PaintStyle _style = new PaintStyle();
}

}
