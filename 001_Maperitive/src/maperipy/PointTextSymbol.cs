using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using Brejc.Geometry;
using Brejc.Cartography.AutoLabelPlacement;

namespace maperipy {

	/// <summary>
	/// Point symbol drawn with specified text.
	/// </summary>
	[GeneratedCode("python", "1.0")]
	public class PointTextSymbol : Symbol {
		Func<PointTextSymbol, PaintingContext, bool> _before_paint;
		List<Point> elements = new List<Point>();
		PaintStyle _style = new PaintStyle();
		Alignment hAlign = Alignment.CENTER;
		Alignment vAlign = Alignment.CENTER;
		Func<Point, PaintingContext, string> labelingFunc;
		Func<Point, ViewPoint, PaintingContext, ViewPoint> positioningFunc;

		public PointTextSymbol(string name, int srid, IEnumerable<Point> elements)
			: base(name, srid) {
			this.elements.AddRange(elements);
			this.paint_cycle = 800;
		}

		public override BoundingBox bounding_box {
			get {
				BoundingBox bbox = new BoundingBox(srid);
				foreach (Point point in elements) {
					bbox.extend_with(point.bounding_box);
				}
				return bbox;
			}
		}

		public Func<PointTextSymbol, PaintingContext, bool> before_paint {
			get { return _before_paint; }
			set { _before_paint = value; }
		}

		public PaintStyle style {
			get { return _style; }
			set { _style = value; }
		}

		public Func<Point, PaintingContext, string> label_func {
			get { return labelingFunc; }
			set { labelingFunc = value; }
		}

		public Func<Point, ViewPoint, PaintingContext, ViewPoint> positioning_func {
			get { return positioningFunc; }
			set { positioningFunc = value; }
		}

		public Alignment halign {
			get { return hAlign; }
			set { hAlign = value; }
		}

		public Alignment valign {
			get { return vAlign; }
			set { vAlign = value; }
		}

		public override Symbol clone_for_rendering() {
			PointTextSymbol newElement = new PointTextSymbol(name, srid, elements);
			this.CopyToClone(newElement);
			newElement._style = this._style.clone();
			newElement._before_paint = this._before_paint;
			newElement.labelingFunc = this.labelingFunc;
			newElement.positioningFunc = this.positioningFunc;
			newElement.hAlign = this.hAlign;
			newElement.vAlign = this.vAlign;
			return newElement;
		}

		public override void paint(PaintingContext context) {
			if (this.before_paint != null && !this.before_paint(this, context)) {
				return;
			}
			MapProjection projection = context.get_projection(srid);

			context.set_style(this.style);

			foreach (Point point in this.elements) {
				string label = this.labelingFunc != null ? this.labelingFunc(point, context) : null;
				if (!string.IsNullOrEmpty(label)) {
					ViewPoint viewPoint = projection.project(point);
					if (this.positioningFunc != null) {
						viewPoint = this.positioningFunc(point, viewPoint, context);
					}
					context.draw_text(label, viewPoint, float.MaxValue, hAlign, vAlign);
				}
			}
		}

		public override void collect_labels(LabelPlacementProblem labels, PaintingContext context) {
			// Noop.
		}

		public override void paint_labels(LabelPlacementSolution labels, PaintingContext context) {
			// Noop.
		}

		public override void register_painting_slots(PaintingSlots paintingSlots) {
			paintingSlots.add_slot(this, paint_cycle, 0, false);
		}
	}
}
