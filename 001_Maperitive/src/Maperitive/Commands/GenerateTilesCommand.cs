using System;
using Brejc.Common;
using Brejc.Common.Commands;
using Brejc.Common.FileSystem;
using Brejc.Common.Props;
using Brejc.Common.Tasks;
using Brejc.Geometry;
using Brejc.MapProjections;
using Brejc.Rasters;
using Karta;
using Karta.Services.Tiling;
using Karta.MapControlling;
using Karta.RenderingRules;
using Maperitive.Processing;
using Maperitive.Processing.Tasks;

namespace Maperitive.Commands
{
	/// <summary>
	/// Command for generating map tiles.
	/// </summary>
	[UserCommand(Alias = CommandAlias, Description = "generates map tiles that can be used by a web map server", HelpLink = "GenerateTiles")]
	public class GenerateTilesCommand : UserCommandBase
	{
		/// <summary>
		/// Alias under which the command is registered; the UserCommand attribute above refers to
		/// it.
		/// </summary>
		public const string CommandAlias = "generate-tiles";

		private readonly ITaskFactory taskFactory;
		private readonly IMap map;
		private readonly IUserSettings userSettings;
		/// <summary>
		/// Used to turn relative tile and poly file paths into full paths.
		/// </summary>
		private readonly CommandShellContext commandShellContext;
		private readonly IApplicationInfo applicationInfo;

		/// <summary>
		/// Initializes a new instance of the <see cref="GenerateTilesCommand"/> class.
		/// </summary>
		/// <param name="taskFactory">The task factory.</param>
		/// <param name="mainMapContext">The main map context.</param>		
		/// <param name="userSettings">The user settings.</param>
		/// <param name="commandShellContext">The command shell context.</param>
		/// <param name="applicationInfo">The application info.</param>
		public GenerateTilesCommand(
			ITaskFactory taskFactory,
			IMainMapContext mainMapContext,
			IUserSettings userSettings,
			CommandShellContext commandShellContext,
			IApplicationInfo applicationInfo)
		{
			this.taskFactory = taskFactory;
			this.map = mainMapContext.MainMap;
			this.userSettings = userSettings;
			this.commandShellContext = commandShellContext;
			this.applicationInfo = applicationInfo;
		}

		/// <summary>
		/// Gets or sets the bounds.
		/// </summary>
		/// <value>The bounds.</value>
		[UserCommandArgument(Name = "bounds", Description = "boundaries")]
		public IGeometryBounds Bounds { get; set; }

		/// <summary>
		/// Gets or sets the base directory for tiles storage.
		/// </summary>
		/// <value>The tiles directory.</value>
		[UserCommandArgument(Name = "tilesdir", Description = "root directory of the tiles storage", Optional = true)]
		public string TilesDirectory { get; set; } = "Tiles";

		/// <summary>
		/// Gets or sets the minimum zoom.
		/// </summary>
		/// <value>The minimum zoom.</value>
		[UserCommandArgument(Name = "minzoom", Description = "minimum tiles zoom", Optional = true)]
		public int? MinZoom { get; set; }

		/// <summary>
		/// Gets or sets the maximum zoom.
		/// </summary>
		/// <value>The maximum zoom.</value>
		[UserCommandArgument(Name = "maxzoom", Description = "maximum tiles zoom", Optional = true)]
		public int? MaxZoom { get; set; }

		/// <summary>
		/// Gets or sets the minimum tile file size.
		/// </summary>
		/// <value>The minimum tile file size.</value>
		[UserCommandArgument(Name = "min-tile-file-size", Description = "specifies the minimum size of tile bitmap file (in bytes). If the tile is smaller, it will not be saved on the disk.", Optional = true)]
		public long? MinTileFileSize { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether to use tiles fingerprinting.
		/// </summary>
		/// <value><c>true</c> if tile fingerprinting will be used; otherwise, <c>false</c>.</value>
		[UserCommandArgument(Name = "use-fprint", Description = "specifies whether to use tile fingerprinting to determine if a tile has changed.")]
		public bool? UseFingerprinting { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether to exclude tiles which
		/// are partially covered by the rendering bounds.
		/// </summary>
		/// <value>
		/// <c>true</c> if tiles partially covered by the border are excluded; otherwise, <c>false</c>.
		/// </value>
		[UserCommandArgument(Name = "exclude-partial", Description = "specifies whether to use exclude tiles which are only partially covered by the border (these tiles are included by default).")]
		public bool? ExcludePartialTiles { get; set; }

		/// <summary>
		/// Gets or sets a subpixel precision rate.
		/// </summary>
		/// <value>The subpixel precision rate.</value>
		[UserCommandArgument(Name = "subpixel", Description = "the rate of subpixel precision (integer value >= 1; the default value 1 means no subpixel precision)")]
		public int? SubpixelPrecision { get; set; }
		
		/// <summary>
		/// Gets or sets the resolution multiplier.
		/// </summary>
		/// <value>The rate of tile resolution.</value>
		[UserCommandArgument(Name = "resolution", Description = "the rate of tile resolution (integer value >= 1; the default value 1 means standard resolution - 256x256 pixels)")]
		public int? Resolution { get; set; }
		
		/// <summary>
		/// Gets or sets the name of the poly file.
		/// </summary>
		/// <value>The name of the poly file.</value>
		[UserCommandArgument(Name = "polyfile", Description = "the name of the polygon filter file to be used to limit generating tiles to only the areas inside the specified polygons.", Optional = true)]
		public string PolyFileName { get; set; }

        /// <summary>
        /// Gets or sets the color depth.
        /// </summary>
        /// <value>The color depth.</value>
		[UserCommandArgument(Name = "color-depth", Description = "color depth of the exported bitmap. Can be either 8 or 32 (the default is 32). Only works for PNGs. Doesn't work on Mono.", Optional = true)]
        public int ColorDepth { get; set; } = 32;
        
		/// <inheritdoc />
		public override void Execute(ITaskExecutionContext context)
		{
			// This must run first. It fills in any missing zoom level and rejects bad values,
			// which is what makes the MinZoom.Value and MaxZoom.Value reads below valid.
			this.VerifyParameters();
			ITileGenerationTask task = this.taskFactory.CreateTileGenerationTask();
			task.SourceMap = this.map;
			task.Settings = new TileGenerationSettings();
		    task.Settings.MapAttribution = this.map.AttributionText;		    
			task.Settings.MinZoom = this.MinZoom.Value;
			task.Settings.MaxZoom = this.MaxZoom.Value;
			// Null is passed through unchanged.
			task.Settings.MinTileFileSize = this.MinTileFileSize;
			task.Settings.RenderingBounds = this.Bounds.BoundingRectangle.Bounds;
			// A relative directory, including the default "Tiles", is resolved through the command
			// shell context.
			task.Settings.TileStorageRootDirectory = this.commandShellContext.ConvertToFullPath(this.TilesDirectory);
			task.Settings.UseFingerprinting = this.UseFingerprinting.GetValueOrDefault();
			task.Settings.ExcludePartialTiles = this.ExcludePartialTiles.GetValueOrDefault();
			// A subpixel precision of 1 is used when none is given.
			task.Settings.SubpixelPrecision = this.SubpixelPrecision.GetValueOrDefault(1);
			// VerifyParameters has already limited the color depth to 8 or 32, so this conversion
			// cannot throw here.
			task.Settings.ColorDepth = ToColorDepthEnumValue(this.ColorDepth);
		    
		    // When no resolution is given, the task settings keep their own default.
		    if (this.Resolution.HasValue)
		    {
                task.Settings.Resolution = this.Resolution.Value;
		    }
		    
			// The poly file path is resolved only when one is given; otherwise the setting is left
			// untouched.
			if (this.PolyFileName != null)
			{
				task.Settings.PolyFileName = this.commandShellContext.ConvertToFullPath(this.PolyFileName);
			}

			context.GetAsynchronousTaskExecutor().BeginTask(task);
		}

		/// <summary>
		/// Derives any missing zoom level and validates all numeric arguments. It may assign
		/// MinZoom and MaxZoom.
		/// </summary>
		private void VerifyParameters()
		{
			// When neither zoom is given, the range comes from the current view. For example, zoom
			// 12.7 gives minzoom 11 and maxzoom 15, unless the user's maximum zoom is lower.
			// Minzoom never drops below 0.
			if (this.MinZoom == null && this.MaxZoom == null)
			{
				double zoom = this.map.MapProjection.Observer.GetZoom();
				this.MinZoom = (int)Math.Floor(zoom);
				this.MinZoom = Math.Max(0, this.MinZoom.Value - 1);
				this.MaxZoom = (int)Math.Floor(zoom);
				this.MaxZoom = Math.Min((int)this.userSettings.MaxZoom(), this.MaxZoom.Value + 3);
			}
			else if (this.MinZoom != null && this.MaxZoom != null)
			{
				this.VerifyMinZoom();
				this.VerifyMaxZoom();
				// Both zooms are range-checked first, so this only compares two values that are
				// already valid.
				if (this.MinZoom > this.MaxZoom)
				{
					throw new CommandExecutionException("maxzoom cannot be less than minzoom");
				}
			}
			else if (this.MinZoom != null)
			{
				// only min zoom specified.
				this.VerifyMinZoom();
				// With only minzoom given, maxzoom is three levels higher, capped at the user's
				// maximum. For example, minzoom 14 with a limit of 16 gives 16.
				this.MaxZoom = (int)Math.Min(
					this.userSettings.MaxZoom(), 
					this.MinZoom.Value + 3);
			}
			else
			{
				// only max zoom specified.
				this.VerifyMaxZoom();
				// With only maxzoom given, minzoom is three levels lower but not below 0. For
				// example, maxzoom 2 gives 0.
				this.MinZoom = Math.Max(0, this.MaxZoom.Value - 3);
			}

			// Zero is allowed; only negative sizes are rejected.
			if (this.MinTileFileSize != null && this.MinTileFileSize < 0)
			{
				throw new CommandExecutionException("min-tile-file-size must be a non-negative value");
			}

			if (this.ColorDepth != 8 && this.ColorDepth != 32)
			{
				throw new CommandParsingException("Color depth can be 8 or 32.");
			}
			
			// This runs after the 8-or-32 check, so an invalid depth always gets the parsing error
			// rather than this one.
			if (this.ColorDepth != 32 && this.applicationInfo.IsMono)
			{
				throw new CommandExecutionException("Only 32-bit color depth is supported when running Maperitive on Mono. Sorry.");
			}
		}

		private void VerifyMinZoom()
		{
			if (this.MinZoom.Value < 0)
			{
				throw new CommandExecutionException("minzoom has to be a non-negative value");
			}

			if (this.MinZoom.Value > this.userSettings.MaxZoom())
			{
				throw new CommandExecutionException("minzoom cannot exceed {0}", this.userSettings.MaxZoom());
			}
		}

		private void VerifyMaxZoom()
		{
			if (this.MaxZoom.Value < 0)
			{
				throw new CommandExecutionException("maxzoom has to be a non-negative value");
			}

			if (this.MaxZoom.Value > this.userSettings.MaxZoom())
			{
				throw new CommandExecutionException("maxzoom cannot exceed {0}", this.userSettings.MaxZoom());
			}
		}
		
		/// <summary>
		/// Accepts only 8 or 32; any other value throws ArgumentOutOfRangeException.
		/// </summary>
		private static Brejc.Rasters.ColorDepth ToColorDepthEnumValue(int value)
		{
		    switch (value)
		    {
		        case 8:
		            return Brejc.Rasters.ColorDepth.Depth8bit;
		        case 32:
		            return Brejc.Rasters.ColorDepth.Depth32bit;
		        default:
		            throw new ArgumentOutOfRangeException("value");
		    }
		}
	}
}
