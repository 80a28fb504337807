using System;
using System.CodeDom.Compiler;
using Brejc.Cartography.AutoLabelPlacement;

namespace maperipy {

	/// <summary>
	/// This is the abstract base class for a drawable symbol (point,line,polygon, etc.)
	/// </summary>
	[GeneratedCode("python", "1.0")]
	public abstract class Symbol : IDisposable {
		bool disposed;
		readonly string _name;
		CustomLayer ownerLayer;
		int _srid;

		/// <summary>
		/// Gets the geographical bounding box comprising all symbol's elements
		/// </summary>
		/// <value>A bounding box</value>
		public abstract BoundingBox bounding_box {
			get;
		}

		/// <summary>
		/// Clones the symbol.
		/// </summary>
		/// <returns>Cloned symbol</returns>
		[MaperipyDocsIgnore]
		public abstract Symbol clone_for_rendering();

		[MaperipyDocsIgnore]
		public abstract void paint(PaintingContext context);

		[MaperipyDocsIgnore]
		public abstract void collect_labels(LabelPlacementProblem labels, PaintingContext context);

		[MaperipyDocsIgnore]
		public abstract void paint_labels(LabelPlacementSolution labels, PaintingContext context);

		[MaperipyDocsIgnore]
		public abstract void register_painting_slots(PaintingSlots paintingSlots);

		/// <summary>
		/// Gets the SRID of symbol's data source.
		/// </summary>
		/// <value>SRID</value>
		public int srid {
			get { return _srid; }
		}

		/// <summary>
		/// The number which determines the order of painting of the symbols. The lower values are painted first.
		/// </summary>
		/// <value>The number which determines the painting order.</value>
		public int paint_cycle { get; set; }

		/// <summary>
		/// The number which determines the order of painting of the symbols compared to the other symbols, which have the same <see cref="paint_cycle"/>.
		/// Lower values are painted first.
		/// </summary>
		/// <value>The number which determines the painting order of symbols with the same <see cref="paint_cycle"/></value>
		public int order_id { get; set; }

		/// <summary>
		/// Gets the name of the symbol.
		/// </summary>
		/// <value>The name of the symbol</value>
		public string name {
			get { return _name; }
		}

		public void Dispose() {
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected Symbol(int srid) {
			PythonHelper.Assert(srid != 0, "Symbol SRID must be defined.");
			_srid = srid;
		}

		protected Symbol(string name, int srid)
			: this(srid) {
			_name = name;
			_srid = srid;
		}

		internal CustomLayer OwnerLayer {
			get {
				return ownerLayer;
			}
			set {
				ownerLayer = value;
			}
		}

		protected virtual void Dispose(bool disposing) {
			if (!disposed) {
				if (disposing) {
					DisposeOfManagedResources();
				}
				disposed = true;
			}
		}

		protected virtual void DisposeOfManagedResources() {
		}

		protected void CopyToClone(Symbol clone) {
			clone._srid = this._srid;
			clone.paint_cycle = this.paint_cycle;
			clone.order_id = this.order_id;
		}

		protected void AssertCorrectSrid(int elementSrid) {
			PythonHelper.Assert(elementSrid == 0 || elementSrid == this.srid,
				"Symbol SRID ({0}) and element SRID ({1}) do not match.", this.srid, elementSrid);
		}
	}
}
