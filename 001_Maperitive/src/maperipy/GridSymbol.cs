using System;
using System.CodeDom.Compiler;

namespace maperipy {
  [GeneratedCodeAttribute("python", "1.0")]
  public class GridSymbol : Symbol {
    private System.Func<GridSymbol, PaintingContext, bool> _before_paint;
  
  
    // instance vars
    private double gridXDensity;
    private double gridYDensity;
  
  
    private readonly BoundingBox gridBounds;
  
    private PaintStyle _grid_style = new PaintStyle();
  
    public GridSymbol(string name, BoundingBox gridBounds) : base(name, gridBounds.srid) {
      this.gridBounds = gridBounds;
  
      paint_cycle = 1000;
    }
  
    #region Properties

    public PaintStyle grid_style { get { return _grid_style; } set { _grid_style = value; } }

    public System.Func<GridSymbol, PaintingContext, bool> before_paint { get { return _before_paint; } set { _before_paint = value; } }

    public double x_density { get { return gridXDensity; } set { gridXDensity = value; } }

    public double y_density { get { return gridYDensity; } set { gridYDensity = value; } }

    public override BoundingBox bounding_box { get { return null; } }
    #endregion
  
    public override Symbol clone_for_rendering() {
      GridSymbol c = new GridSymbol(name, gridBounds);
      CopyToClone(c);
      c._grid_style = this._grid_style.clone();
      c._before_paint = _before_paint;
      c.gridXDensity = gridXDensity;
      c.gridYDensity = gridYDensity;
      return c;
    }
  
    public override void paint(PaintingContext context) {
      {
        if (before_paint != null && !(before_paint(this, context))) {
          return;
        }
        MapProjection proj = context.get_projection(srid);
        context.set_style(_grid_style);
        this.DrawXLines(context, proj);
        this.DrawYLines(context, proj);
      }
    }
  
  
  
    public override void collect_labels(Brejc.Cartography.AutoLabelPlacement.LabelPlacementProblem labels, PaintingContext context) {
    }
  
  
  
    public override void paint_labels(Brejc.Cartography.AutoLabelPlacement.LabelPlacementSolution labels, PaintingContext context) {
    }
  
  
  
    public override void register_painting_slots(PaintingSlots paintingSlots) {
      paintingSlots.add_slot(this, paint_cycle, 0, false);
    }
  
    private void DrawXLines(PaintingContext context, MapProjection proj) {
      {
        if (gridXDensity <= 0.0) {
          return;
        }
        checked {
          for (double x = gridBounds.min_x; x <= gridBounds.max_x; x += gridXDensity) {
            ViewPoint v1 = proj.project(new Point(x, gridBounds.min_y));
            ViewPoint v2 = proj.project(new Point(x, gridBounds.max_y));
            context.draw_line(v1, v2);
          }
        }
      }
    }
  
    private void DrawYLines(PaintingContext context, MapProjection proj) {
      {
        if (gridYDensity <= 0.0) {
          return;
        }
        checked {
          for (double y = gridBounds.min_y; y <= gridBounds.max_y; y += gridYDensity) {
            ViewPoint v1 = proj.project(new Point(gridBounds.min_x, y));
            ViewPoint v2 = proj.project(new Point(gridBounds.max_x, y));
            context.draw_line(v1, v2);
          }
        }
      }
    }
  }
}
