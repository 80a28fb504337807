using System.CodeDom.Compiler;
using Brejc.Geometry;
using TreasureChest;
using Brejc.Common.Props;
using Karta.DataSources;
using Karta.DataSources.WebMaps;
using Karta.DataSources.WebMaps.Providers;
using maperipy;

namespace maperipy.webmaps {
	[GeneratedCode("python", "1.0")]
	public class WebMapLayer : MapLayer {
		public static WebMapLayer create_offline(string provider) {
			Karta.DataSources.WebMaps.WebMapLayer webMapLayer =
				new Karta.DataSources.WebMaps.WebMapLayer(
					new OfflineWebMapProvider(
						provider,
						App.Chest.Fetch<IUserSettings>().Instance,
						App.Chest.Fetch<IWebMapTilesDiskCache>().Instance),
						App.Chest.Fetch<IWebMapTilesManagerFactory>().Instance);
			return new WebMapLayer(webMapLayer);
		}

		public override string layer_type {
			get { return "WebMapLayer"; }
		}

		public bool draw_in_background {
			get {
				return ((Karta.DataSources.WebMaps.WebMapLayer)Layer).DrawInBackground;
			}
			set {
				((Karta.DataSources.WebMaps.WebMapLayer)Layer).DrawInBackground = value;
			}
		}

		public double opacity {
			get {
				return ((Karta.DataSources.WebMaps.WebMapLayer)Layer).Opacity;
			}
			set {
				((Karta.DataSources.WebMaps.WebMapLayer)Layer).Opacity = value;
			}
		}

		internal WebMapLayer(Karta.DataSources.WebMaps.WebMapLayer layer)
			: base(layer) {
		}
	}
}
