using System.CodeDom.Compiler;
using Karta;
using maperipy.Internal;

namespace maperipy {

	/// <summary>
	/// This layer type is used to draw geometry elements.
	/// </summary>
	[GeneratedCode("python", "1.0")]
	public class CustomLayer : MapLayer {
		/// <summary>
		/// Creates a new instance of the layer
		/// </summary>
		public CustomLayer()
			: base(new CustomLayerInternal()) {
		}

		public CustomLayer(CustomLayerInternal layer)
			: base(layer) {
		}

		public override string layer_type {
			get { return "CustomLayer"; }
		}

		/// <summary>
		/// Adds a symbol to the layer
		/// </summary>
		/// <param name="symbol">Symbol to add</param>
		public void add_symbol(Symbol symbol) {
			symbol.OwnerLayer = this;
			if (symbol.order_id == 0) {
				symbol.order_id = this.InternalLayer.Symbols.Count;
			}
			this.InternalLayer.AddSymbol(symbol);
		}

		/// <summary>
		/// Clears all symbols from the layer
		/// </summary>
		public void clear() {
			this.InternalLayer.Clear();
		}

		internal CustomLayerInternal InternalLayer {
			get { return (CustomLayerInternal)Layer; }
		}
	}


}
