using System;
using System.Collections.Generic;


using System.Reflection;
using System.CodeDom.Compiler;
using Microsoft.Scripting.Runtime;

namespace maperipy {
        [GeneratedCodeAttribute("python", "1.0")]
    public class PlaceSymbol: Symbol {
        
        static readonly log4net.ILog log = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
private List<Place> places = new List<Place>();
        private Func<PlaceSymbol, PaintingContext, bool> _before_paint;
        
        private PaintStyle nameStyle = new PaintStyle();
        
        private PaintStyle iconStyle = new PaintStyle();
        
        private Func<Place, PaintingContext, string> nameLabelingFunc;
        
        private float maxNameLabelWidth = 7.0F;
        
        private float nameLabelOffset = 5.0F;
        
        private float iconSize = 4.0F;
        
        private Karta.MapLabeling.AutoLabelPlacement.PlaceLabelPlacementStrategy labelPlacementStrategy = null;
        
        #region Constructors
        
        public PlaceSymbol(string name, int srid)
            : base(name, srid) {
            paint_cycle = 800;
            labelPlacementStrategy = new Karta.MapLabeling.AutoLabelPlacement.PlaceLabelPlacementStrategy(Map.TextFormatterFactory);
            nameStyle.font_family = "Cambria";
            nameStyle.font_italic = true;
            nameStyle.font_size = 10.0F;
        }
        
        #endregion
        #region Properties
        
        public override BoundingBox bounding_box {
            get {
                BoundingBox b = new BoundingBox(this.srid);
                foreach (Place place in places) {
                    b.extend_with(place.location);
                }
                return b;
            }
        }

        public Func<PlaceSymbol, PaintingContext, bool> before_paint {
            get { return _before_paint; }
            set { _before_paint = value; }
        }
        
        public Func<Place, PaintingContext, string> name_label_func {
            get { return this.nameLabelingFunc; }
            set { nameLabelingFunc = value; }
        }
        
        public PaintStyle name_style {
            get { return this.nameStyle; }
            set { this.nameStyle = value; }
        }
        
        public PaintStyle icon_style {
            get { return this.iconStyle; }
            set { this.iconStyle = value; }
        }
        
        public float max_name_label_width {
            get { return this.maxNameLabelWidth; }
            set { this.maxNameLabelWidth = value; }
        }
        
        public float name_label_offset {
            get { return this.nameLabelOffset; }
            set { this.nameLabelOffset = value; }
        }
        
        public float icon_size {
            get { return this.iconSize; }
            set { this.iconSize = value; }
        }
        #endregion
        #region Methods
        
        public override Symbol clone_for_rendering() {
            PlaceSymbol copy = new PlaceSymbol(this.name, this.srid);
            this.CopyToClone(copy);
            copy.places = new List<Place>(this.places);
            copy.nameStyle = this.nameStyle.clone();
            copy.iconStyle = this.iconStyle.clone();
            copy._before_paint = this._before_paint;
            copy.nameLabelingFunc = this.nameLabelingFunc;
            copy.maxNameLabelWidth = this.maxNameLabelWidth;
            copy.nameLabelOffset = this.nameLabelOffset;
            copy.iconSize = this.iconSize;
            return copy;
        }
        public void add_place(Point location, string name) {
            this.places.Add(new Place(location, name));
        }
        public override void paint(PaintingContext context) {
            if ((before_paint != null) && !before_paint(this, context)) {
                return;
            }
            MapProjection proj = context.get_projection(this.srid);
            List<ViewPoint> projectedPoints = new List<ViewPoint>();
            foreach (Place place in this.places) {
                projectedPoints.Add(proj.project(place.location));
            }
            context.set_style(this.iconStyle);
            for (int index = 0; index < this.places.Count; index += 1) {
                Place place = this.places[index];
                ViewPoint pv = proj.project(place.location);
                context.draw_circle(PaintOperation.BOTH, pv.x, pv.y, (this.iconSize / 2.0F));
            }
            context.set_style(this.nameStyle);
            float nameWidth = (this.nameStyle.font_size * this.maxNameLabelWidth);
            for (int index = 0; index < this.places.Count; index += 1) {
                Place place = this.places[index];
                string name;
                if (this.nameLabelingFunc != null) {
                    name = this.nameLabelingFunc(place, context);
                } else {
                    name = place.name;
                }
                if (!String.IsNullOrEmpty(name)) {
                    ViewPoint pv = proj.project(place.location);
                    context.draw_text(name, pv.x, (pv.y - this.nameLabelOffset), nameWidth, Alignment.CENTER, Alignment.FAR);
                }
            }
        }
        public override void collect_labels(Brejc.Cartography.AutoLabelPlacement.LabelPlacementProblem labels, PaintingContext context) {
            if ((before_paint != null) && !before_paint(this, context)) {
                return;
            }
            float labelWidth = (this.nameStyle.font_size * this.maxNameLabelWidth);
            this.labelPlacementStrategy.SetStyling(this.name_style.Inner, labelWidth, this.nameLabelOffset, this.iconSize, this.iconSize);
            MapProjection proj = context.get_projection(this.srid);
            foreach (Place place in this.places) {
                ViewPoint pv = proj.project(place.location);
                if (context.is_visible(pv, 300.0F)) {
                    string name;
                    if (this.nameLabelingFunc != null) {
                        name = this.nameLabelingFunc(place, context);
                    } else {
                        name = place.name;
                    }
                    Karta.MapLabeling.AutoLabelPlacement.PlaceLabel label = new Karta.MapLabeling.AutoLabelPlacement.PlaceLabel(this, name, pv.ToPointF2(), this.labelPlacementStrategy);
                    labels.AddLabel(label);
                }
            }
        }
        public override void paint_labels(Brejc.Cartography.AutoLabelPlacement.LabelPlacementSolution labels, PaintingContext context) {
            PaintStyle tryingStyle = new PaintStyle();
            tryingStyle.fill_color = new Color("red");
            tryingStyle.fill_opacity = 0.01F;
            context.set_style(tryingStyle);
            foreach (Brejc.Geometry.Bounds2 mbr in labels.TriedMbrs) {
                context.draw_rectangle(PaintOperation.FILL, ((float)(mbr.MinX)), ((float)(mbr.MinY)), ((float)(mbr.DeltaX)), ((float)(mbr.DeltaY)));
            }
            context.set_style(iconStyle);
            foreach (Brejc.Cartography.AutoLabelPlacement.ILabelPlacement labelPlacement in labels.EnumerateLabelsForMapElement(this)) {
                Karta.MapLabeling.AutoLabelPlacement.PlaceLabel label = ((Karta.MapLabeling.AutoLabelPlacement.PlaceLabelPlacement)(labelPlacement)).Label;
                context.draw_circle(PaintOperation.BOTH, label.Location.X, label.Location.Y, (this.iconSize / 2.0F));
            }
            float nameWidth = (this.nameStyle.font_size * this.maxNameLabelWidth);
            context.set_style(this.nameStyle);
            foreach (Brejc.Cartography.AutoLabelPlacement.ILabelPlacement placement in labels.EnumerateLabelsForMapElement(this)) {
                Karta.MapLabeling.AutoLabelPlacement.PlaceLabelPlacement labelPlacement = ((Karta.MapLabeling.AutoLabelPlacement.PlaceLabelPlacement)(placement));
                Karta.MapLabeling.AutoLabelPlacement.PlaceLabel label = labelPlacement.Label;
                if (label.HasName && !labelPlacement.IsNameHidden) {
                    // This is for debugging only: draw name MBRs that were chosen.
                    if (labels.IsLabelInCollision(placement.PlacementId)) {
                        context.draw_rectangle(PaintOperation.OUTLINE, ((float)(labelPlacement.NameLabelMbr.MinX)), ((float)(labelPlacement.NameLabelMbr.MinY)), ((float)(labelPlacement.NameLabelMbr.DeltaX)), ((float)(labelPlacement.NameLabelMbr.DeltaY)));
                    }
                    Brejc.Geometry.IPointF2 labelPoint;
                    Alignment alignment = PlaceSymbol.AlignLabel(labelPlacement.NamePositionAngle, labelPlacement.NameHorizontalPosition, labelPlacement.NameLabelMbr, out labelPoint);
                    context.draw_text(label.Name, labelPoint.X, labelPoint.Y, nameWidth, alignment, Alignment.CENTER);
                }
            }
        }
        public override void register_painting_slots(PaintingSlots paintingSlots) {
            paintingSlots.add_slot(this, this.paint_cycle, 0, false);
        }
        private static Alignment AlignLabel(int angle, float horizontalPosition, Brejc.Geometry.Bounds2 labelBBox, out Brejc.Geometry.IPointF2 labelPoint) {
            Alignment alignment;
            if (((angle > 90) && (angle < 270))) {
                alignment = Alignment.FAR;
            } else if (((angle == 90) || (angle == 270))) {
                if ((horizontalPosition < 0.4)) {
                    alignment = Alignment.NEAR;
                } else if ((horizontalPosition > 0.6)) {
                    alignment = Alignment.FAR;
                } else {
                    alignment = Alignment.CENTER;
                }
            } else {
                alignment = Alignment.NEAR;
            }
            switch (alignment) {
                case Alignment.NEAR:
                    labelPoint = new Brejc.Geometry.PointF2(((float)(labelBBox.MinX)), ((float)(labelBBox.Center.Y)));
                    break;
                case Alignment.CENTER:
                    labelPoint = new Brejc.Geometry.PointF2(((float)(labelBBox.Center.X)), ((float)(labelBBox.Center.Y)));
                    break;
                case Alignment.FAR:
                    labelPoint = new Brejc.Geometry.PointF2(((float)(labelBBox.MaxX)), ((float)(labelBBox.Center.Y)));
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
            return alignment;
        }
        #endregion
    }
}
