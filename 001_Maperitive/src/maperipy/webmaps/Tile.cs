using System.CodeDom.Compiler;
using Brejc.Geometry;
using TreasureChest;
using Brejc.Common.Props;
using Karta.DataSources;
using Karta.DataSources.WebMaps;
using Karta.DataSources.WebMaps.Providers;

namespace maperipy.webmaps {
	[GeneratedCode("python", "1.0")]
	public class Tile : Bitmap {
		[MaperipyDocsIgnore]
		public Tile(WebMapTile nativeTile)
			: base(nativeTile) {
		}

		public int zoom {
			get {
				return NativeTile.ZoomLevel;
			}
		}

		public int tile_x {
			get {
				return NativeTile.TileX;
			}
		}

		public int tile_y {
			get {
				return NativeTile.TileY;
			}
		}

		WebMapTile NativeTile {
			get {
				return (WebMapTile)NativeRaster;
			}
		}
	}
}
