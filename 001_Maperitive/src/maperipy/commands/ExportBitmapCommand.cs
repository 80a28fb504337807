using System.CodeDom.Compiler;
using TreasureChest;
using Maperitive.Commands;

namespace maperipy.commands {

	[GeneratedCode("python", "1.0")]
	public class ExportBitmapCommand {
		public PrintBounds print_bounds {
			get;
			set;
		}

		public string bitmap_file {
			get;
			set;
		}

		public int? bitmap_width {
			get;
			set;
		}

		public int? bitmap_height {
			get;
			set;
		}

		public double? map_scale {
			get;
			set;
		}

		public float? scale {
			get;
			set;
		}

		public int? subpixel_precision {
			get;
			set;
		}

		public float? dpi {
			get;
			set;
		}

		public double? zoom {
			get;
			set;
		}

		public int? color_depth {
			get;
			set;
		}

		public bool generate_kml {
			get;
			set;
		}

		public bool generate_ozi {
			get;
			set;
		}

		public bool generate_worldfile {
			get;
			set;
		}

		public void execute() {
			using (Lease<Maperitive.Commands.ExportBitmapCommand> lease = App.Chest.Fetch<Maperitive.Commands.ExportBitmapCommand>()) {
				Maperitive.Commands.ExportBitmapCommand internalCommand = lease.Instance;
				if (this.print_bounds != null) {
					internalCommand.PrintingBounds = this.print_bounds.NativeBounds;
				}
				if (this.bitmap_file != null) {
					internalCommand.BitmapFileName = this.bitmap_file;
				}
				internalCommand.BitmapWidth = this.bitmap_width;
				internalCommand.BitmapHeight = this.bitmap_height;
				internalCommand.MapScale = this.map_scale;
				internalCommand.Scale = this.scale;
				internalCommand.SubpixelPrecision = subpixel_precision;
				internalCommand.Dpi = this.dpi;
				internalCommand.Zoom = this.zoom;
				if (this.color_depth.HasValue) {
					internalCommand.ColorDepth = this.color_depth.Value;
				}
				internalCommand.Kml = this.generate_kml;
				internalCommand.Ozi = this.generate_ozi;
				internalCommand.GenerateWorldFile = this.generate_worldfile;
				internalCommand.Execute(App.TaskExecutionContext);
			}
		}
	}
}
