using System;
using System.CodeDom.Compiler;
using System.Collections;
using System.Collections.Generic;

namespace maperipy {
  [GeneratedCodeAttribute("python", "1.0")]
  public partial class LineSymbol : Symbol {
    private System.Func<LineSymbol, PaintingContext, bool> _before_paint;
  
  
    // instance vars
    private System.Func<PaintingContext, Brejc.Geometry.IPointF2List, Brejc.Geometry.IPointF2List> transformFunc;
  
    private List<Geometry> elements = new List<Geometry>();
    private PaintStyle _style = new PaintStyle();
    private PaintStyle _border_style = new PaintStyle();
    private PaintStyle _center_style = new PaintStyle();
    private double simplificationDistanceTolerance = 0.5;
  
    public LineSymbol(string name, int srid) : base(name, srid) {
      style.pen_color = new Color("black");
      style.pen_width = 2f;
  
      paint_cycle = 600;
      _style.line_join = LineJoin.BEVEL;
      _border_style.line_join = LineJoin.BEVEL;
      _center_style.line_join = LineJoin.BEVEL;
    }
  
    public LineSymbol(string name, int srid, IEnumerable<Geometry> elements) : this(name, srid) {
      foreach (Geometry element in elements) {
        AssertCorrectSrid(element.srid);
      }
      this.elements.AddRange(elements);
    }
  
    #region Properties

    public PaintStyle border_style { get { return _border_style; } set { _border_style = value; } }

    public bool curved { get; set; }

    public bool draw_border { get; set; }

    public bool draw_center { get; set; }


    public System.Func<LineSymbol, PaintingContext, bool> before_paint { get { return _before_paint; } set { _before_paint = value; } }

    public override BoundingBox bounding_box {
      get {
        var bbox = new BoundingBox(srid);
        foreach (Geometry element in elements) {
          bbox.extend_with(element.bounding_box);
        }
        return bbox;
      }
    }

    public PaintStyle center_style { get { return _center_style; } set { _center_style = value; } }

    public double simplification_tolerance { get { return simplificationDistanceTolerance; } set { simplificationDistanceTolerance = value; } }

    public PaintStyle style { get { return _style; } set { _style = value; } }

    [MaperipyDocsIgnore]
    public System.Func<PaintingContext, Brejc.Geometry.IPointF2List, Brejc.Geometry.IPointF2List> transform_func { get { return transformFunc; } set { transformFunc = value; } }
    #endregion

    public LineSymbol add(Geometry element) {
      AssertCorrectSrid(element.srid);
      lock (this) {
        elements.Add(element);
        return this;
      }
    }
  
    public LineSymbol add(LineString element) {
      AssertCorrectSrid(element.srid);
      lock (this) {
        elements.Add(element);
        return this;
      }
    }
  
    public LineSymbol add(MultiLineString element) {
      AssertCorrectSrid(element.srid);
      lock (this) {
        elements.Add(element);
        return this;
      }
    }
  
    public LineSymbol add(Polygon element) {
      AssertCorrectSrid(element.srid);
      lock (this) {
        elements.Add(element);
        return this;
      }
    }
  
    public override Symbol clone_for_rendering() {
      LineSymbol c = new LineSymbol(name, srid);
      CopyToClone(c);
      c.elements = new List<Geometry>(elements);
      c._style = this._style.clone();
      c._border_style = this._border_style.clone();
      c._center_style = this._center_style.clone();
      c._before_paint = _before_paint;
      c.simplificationDistanceTolerance = simplificationDistanceTolerance;
      c.transformFunc = transformFunc;
      c.curved = curved;
      c.draw_border = draw_border;
      c.draw_center = draw_center;
      return c;
    }
  
    public override void paint(PaintingContext context) {
      {
        if (before_paint != null && !(before_paint(this, context))) {
          return;
        }
        if (context.slot_preparation_phase && !(draw_border)) {
          //prepare phase, we're only drawing borders, skip the other elements
          return;
        }
        MapProjection proj = context.get_projection(srid);
        lock (this) {
          if (context.slot_preparation_phase) {
            //prepare phase
            context.set_style(_border_style);
            this.PaintLines(context, proj);
          } else {
            //normal phase
            context.set_style(_style);
            this.PaintLines(context, proj);
            if (draw_center) {
              context.set_style(_center_style);
              this.PaintLines(context, proj);
            }
          }
        }
      }
    }
  
  
  
    public override void collect_labels(Brejc.Cartography.AutoLabelPlacement.LabelPlacementProblem labels, PaintingContext context) {
    }
  
  
  
    public override void paint_labels(Brejc.Cartography.AutoLabelPlacement.LabelPlacementSolution labels, PaintingContext context) {
    }
  
  
  
    public override void register_painting_slots(PaintingSlots paintingSlots) {
      paintingSlots.add_slot(this, paint_cycle, 0, true);
      paintingSlots.add_slot(this, paint_cycle, 0, false);
    }
  
    private void PaintLines(PaintingContext context, MapProjection proj) {
      {
        foreach (Geometry element in elements) {
          if (transformFunc != null || proj.is_visible(element)) {
            if (element is LinearGeometry) {
              PaintLinearGeometry(context, proj, element as LinearGeometry);
            } else if (element is MultiLineString) {
              PaintMultiLineString(context, proj, element as MultiLineString);
            } else if (element is Polygon) {
              PaintPolygon(context, proj, element as Polygon);
            } else if (element is MultiPolygon) {
              PaintMultiPolygon(context, proj, element as MultiPolygon);
            }
          }
        }
      }
    }
  
    private void PaintLinearGeometry(PaintingContext context, MapProjection proj, LinearGeometry geom) {
      PaintLineString(context, proj, geom.coords);
    }
  
    private void PaintPolygon(PaintingContext context, MapProjection proj, Polygon polygon) {
      PaintLineString(context, proj, polygon.exterior.coords);
      foreach (LinearRing interior in polygon.interiors) {
        PaintLineString(context, proj, interior.coords);
      }
    }
  
    private void PaintLineString(PaintingContext context, MapProjection proj, IList<Point> points) {
      Brejc.Geometry.IPointF2List viewPoints;
      if (!context.high_speed) {
        viewPoints = proj.project(points);
        viewPoints = context.geom_utils.simplify_polyline(viewPoints, simplificationDistanceTolerance);
        if (transformFunc != null) {
          viewPoints = transformFunc(context, viewPoints);
          if (viewPoints == null) {
            return;
          }
        }
        if (!(curved)) {
          context.draw_line_string(viewPoints);
          return;
        }
        var curvedLine = context.geom_utils.interpolate_curve(viewPoints);
        context.draw_line_string(curvedLine);
        return;
      }
      viewPoints = proj.project_simplify(points, 5.0);
      context.draw_line_string(viewPoints);
    }
  
  }
}
