using System;
using System.Collections.Generic;

using System.Collections;

using System.CodeDom.Compiler;
using Microsoft.Scripting.Runtime;

namespace maperipy {
        [GeneratedCodeAttribute("python", "1.0")]
    public class PointIconSymbol: Symbol {
        
        private string iconLocation;
        
        private List<Point> elements = new List<Point>();
        
        private PaintStyle _style = new PaintStyle();
        private Func<PointIconSymbol, PaintingContext, bool> _before_paint;
        
        private Func<Point, ViewPoint, PaintingContext, ViewPoint> positioningFunc;
        
        private int iconSize = 5;
        
        private Alignment horizontalAlignment = Alignment.CENTER;
        
        private Alignment verticalAlignment = Alignment.CENTER;
        
        #region Constructors
        
        public PointIconSymbol(string name, int srid, string icon_location, IEnumerable<Point> elements)
            : base(name, srid) {
            this.iconLocation = icon_location;
            this.elements.AddRange(elements);
            this.paint_cycle = 700;
        }
        
        public PointIconSymbol(string name, int srid, string icon_location)
            : base(name, srid) {
            this.iconLocation = icon_location;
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
        
        public Func<PointIconSymbol, PaintingContext, bool> before_paint {
            get { return _before_paint; }
            set { _before_paint = value; }
        }
        
        public PaintStyle style {
            get { return _style; }
            set { _style = value; }
        }
        
        public string icon_location {
            get { return this.iconLocation; }
            set { this.iconLocation = value; }
        }
        
        public int icon_size {
            get { return this.iconSize; }
            set { this.iconSize = value; }
        }
        
        public Alignment halign {
            get { return this.horizontalAlignment; }
            set { this.horizontalAlignment = value; }
        }
        
        public Alignment valign {
            get { return this.verticalAlignment; }
            set { this.verticalAlignment = value; }
        }
        
        public Func<Point, ViewPoint, PaintingContext, ViewPoint> positioning_func {
            get { return this.positioningFunc; }
            set { this.positioningFunc = value; }
        }
        #endregion
        #region Methods
        
        public PointIconSymbol @add(Point element) {
            this.AssertCorrectSrid(element.srid);
            lock (this) {
                this.elements.Add(element);
                return this;
            }
        }
        
        public override Symbol clone_for_rendering() {
            PointIconSymbol copy = new PointIconSymbol(this.name, this.srid, this.iconLocation, this.elements);
            this.CopyToClone(copy);
            copy._style = this._style.clone();
            copy._before_paint = this._before_paint;
            copy.positioningFunc = this.positioningFunc;
            copy.iconSize = this.iconSize;
            copy.halign = this.halign;
            copy.valign = this.valign;
            return copy;
        }
        public override void paint(PaintingContext context) {
            if ((before_paint != null) && !before_paint(this, context)) {
                return;
            }
            MapProjection proj = context.get_projection(this.srid);
            context.set_style(this.style);
            List<ViewPoint> viewPoints = new List<ViewPoint>();
            foreach (Point e in elements) {
                ViewPoint pv = proj.project(e);
                if (this.positioningFunc != null) {
                    pv = this.positioningFunc(e, pv, context);
                }
                viewPoints.Add(pv);
            }
            if ((viewPoints.Count > 0)) {
                context.draw_icons(this.iconLocation, this.iconSize, this.horizontalAlignment, this.verticalAlignment, viewPoints);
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
