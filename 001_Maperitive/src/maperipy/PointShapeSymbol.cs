using System;
using System.Collections.Generic;

using System.Collections;

using System.CodeDom.Compiler;
using Microsoft.Scripting.Runtime;

namespace maperipy {
        [GeneratedCodeAttribute("python", "1.0")]
    public class PointShapeSymbol: Symbol {
        
        private List<Point> elements = new List<Point>();
        
        private PaintStyle _style = new PaintStyle();
        private Func<PointShapeSymbol, PaintingContext, bool> _before_paint;
        
        private Func<Point, ViewPoint, PaintingContext, ViewPoint> positioningFunc;
        
        private int shapeSize = 5;
        
        private PaintOperation paintOperation = PaintOperation.BOTH;

        #region Constructors
        
        public PointShapeSymbol(string name, int srid, IEnumerable<Point> elements)
            : base(name, srid) {
            this.elements.AddRange(elements);
            this.paint_cycle = 700;
        }
        
        public PointShapeSymbol(string name, int srid)
            : base(name, srid) {
            this.paint_cycle = 700;
        }
        #endregion
        #region Properties
        
        public override BoundingBox bounding_box {
            get {
                BoundingBox b = new BoundingBox(this.srid);
                foreach (Point point in elements) {
                    b.extend_with(point.bounding_box);
                }
                return b;
            }
        }
        
        public Func<PointShapeSymbol, PaintingContext, bool> before_paint {
            get { return _before_paint; }
            set { _before_paint = value; }
        }
        
        public PaintStyle style {
            get { return _style; }
            set { _style = value; }
        }
        
        public int shape_size {
            get { return this.shapeSize; }
            set { this.shapeSize = value; }
        }
        
        public Func<Point, ViewPoint, PaintingContext, ViewPoint> positioning_func {
            get { return this.positioningFunc; }
            set { this.positioningFunc = value; }
        }
        
        public PaintOperation paint_operation {
            get { return this.paintOperation; }
            set { this.paintOperation = value; }
        }
        #endregion
        #region Methods
        
        public PointShapeSymbol @add(Point element) {
            this.AssertCorrectSrid(element.srid);
            lock (this) {
                this.elements.Add(element);
                return this;
            }
        }
        
        public override Symbol clone_for_rendering() {
            PointShapeSymbol copy = new PointShapeSymbol(this.name, this.srid, this.elements);
            this.CopyToClone(copy);
            copy._style = this._style.clone();
            copy._before_paint = this._before_paint;
            copy.positioningFunc = this.positioningFunc;
            copy.shapeSize = this.shapeSize;
            copy.paintOperation = this.paintOperation;
            return copy;
        }
        public override void paint(PaintingContext context) {
            if ((before_paint != null) && !before_paint(this, context)) {
                return;
            }
            MapProjection proj = context.get_projection(this.srid);
            context.set_style(this.style);
            lock (this) {
                foreach (Point point in this.elements) {
                    ViewPoint vp = proj.project(point);
                    if (this.positioningFunc != null) {
                        vp = this.positioningFunc(point, vp, context);
                    }
                    context.draw_circle(this.paintOperation, vp.x, vp.y, (this.shapeSize / 2.0F));
                }
            }
        }
        public override void collect_labels(Brejc.Cartography.AutoLabelPlacement.LabelPlacementProblem labels, PaintingContext context) {
        }
        public override void paint_labels(Brejc.Cartography.AutoLabelPlacement.LabelPlacementSolution labels, PaintingContext context) {
        }
        public override void register_painting_slots(PaintingSlots paintingSlots) {
            paintingSlots.add_slot(this, this.paint_cycle, 0, false);
        }
        #endregion
    }
}
