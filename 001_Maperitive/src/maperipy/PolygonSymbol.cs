using System;
using System.Collections.Generic;
using System.Linq;

using System.Collections;

using System.CodeDom.Compiler;
using Microsoft.Scripting.Runtime;

namespace maperipy {
        [GeneratedCodeAttribute("python", "1.0")]
    public partial class PolygonSymbol: Symbol {
        
        private List<Geometry> elements = new List<Geometry>();
        
        private bool drawBorderSeparately;
        
        private PaintStyle _style = new PaintStyle();
        
        private bool drawOutline;
        
        private bool drawFill;
        
        #region Constructors
        
        public PolygonSymbol(string name, int srid)
            : base(name, srid) {
            this.paint_cycle = 400;
        }
        
        public PolygonSymbol(string name, int srid, IEnumerable<Geometry> elements)
            : this(name, srid) {
            foreach (Geometry element in elements) {
                this.AssertCorrectSrid(element.srid);
            }
            this.elements.AddRange(elements);
        }
        #endregion
        #region Properties
        
        public override BoundingBox bounding_box {
            get {
                BoundingBox b = new BoundingBox(this.srid);
                foreach (Geometry element in elements) {
                    b.extend_with(element.bounding_box);
                }
                return b;
            }
        }
        
        public bool draw_border_separately {
            get { return this.drawBorderSeparately; }
            set { this.drawBorderSeparately = value; }
        }
        
        public PaintStyle style {
            get { return _style; }
            set { _style = value; }
        }
        #endregion
        #region Methods
        
        public PolygonSymbol @add(Polygon element) {
            this.AssertCorrectSrid(element.srid);
            this.elements.Add(element);
            return this;
        }
        
        public override Symbol clone_for_rendering() {
            return this;
        }
        public override void paint(PaintingContext context) {
           context.set_style(this._style);
            this.drawOutline = (( ( this._style.line_style != LineStyle.NONE) 
                && (this._style.pen_opacity != 0.0F)) 
                && (this._style.pen_width != 0.0F));
            this.drawFill = (this._style.fill_opacity != 0.0F);
            if (this.drawBorderSeparately) {
                if ((context.slot_preparation_phase && !this.drawOutline)) {
                    return;
                }
                if ((!context.slot_preparation_phase && !this.drawFill)) {
                    return;
                }
            }
            MapProjection proj = context.get_projection(this.srid);
            foreach (Geometry element in elements) {
                if (((element is Polygon) && proj.is_visible(element))) {
                    this.PaintPolygon(context, proj, (element as Polygon));
                } else if (((element is MultiPolygon) && proj.is_visible(element))) {
                    PolygonSymbol.PaintMultiPolygon(context, proj, (element as MultiPolygon));
                }
            }
        }
        public override void collect_labels(Brejc.Cartography.AutoLabelPlacement.LabelPlacementProblem labels, PaintingContext context) {
        }
        public override void paint_labels(Brejc.Cartography.AutoLabelPlacement.LabelPlacementSolution labels, PaintingContext context) {
        }
        public override void register_painting_slots(PaintingSlots paintingSlots) {
            if (this.drawBorderSeparately) {
                paintingSlots.add_slot(this, this.paint_cycle, 0, true);
            }
            paintingSlots.add_slot(this, this.paint_cycle, 0, false);
        }
        private void PaintPolygon(PaintingContext context, MapProjection proj, Polygon polygon) {
            if (context.high_speed) {
                this.PaintPolygonHighSpeed(context, proj, polygon);
                return;
            }
            this.PaintPolygonHighQuality(context, proj, polygon);
        }
        private void PaintPolygonHighQuality(PaintingContext context, MapProjection proj, Polygon polygon) {
            PaintOperation paintOperation;
            if (this.drawBorderSeparately) {
                // We draw either the borders or the inside, without drawing outlines.
                if ((context.slot_preparation_phase && this.drawOutline)) {
                    paintOperation = PaintOperation.OUTLINE;
                } else {
                    paintOperation = PaintOperation.FILL;
                }
            } else {
                // We want to draw borders of draw the inside, or both.
                if ((this.drawOutline && this.drawFill)) {
                    paintOperation = PaintOperation.BOTH;
                } else if (this.drawOutline) {
                    paintOperation = PaintOperation.OUTLINE;
                } else {
                    paintOperation = PaintOperation.FILL;
                }
            }
            if ((polygon.interiors.Count == 0)) {
                Brejc.Geometry.IPointF2List exterior = proj.project(polygon.exterior.coords);
                context.draw_polygon(paintOperation, exterior);
                return;
            }
            Brejc.Geometry.IPointF2List exterior2 = proj.project(polygon.exterior.coords);
            List<Brejc.Geometry.IPointF2List> interiors = new List<Brejc.Geometry.IPointF2List>(polygon.interiors.Count);
            foreach (LinearRing interior in polygon.interiors) {
                interiors.Add(proj.project(interior.coords));
            }
            context.draw_polygon(paintOperation, exterior2, interiors);
        }
        private void PaintPolygonHighSpeed(PaintingContext context, MapProjection proj, Polygon polygon) {
            if (context.slot_preparation_phase) {
                return;
            }
            Brejc.Geometry.IPointF2List exterior = proj.project(polygon.exterior.coords);
            PaintOperation paintOperation;
            if ((this.drawOutline && this.drawFill)) {
                paintOperation = PaintOperation.BOTH;
            } else if (this.drawOutline) {
                paintOperation = PaintOperation.OUTLINE;
            } else {
                paintOperation = PaintOperation.FILL;
            }
            context.draw_polygon(paintOperation, exterior);
        }
        #endregion
    }
}
