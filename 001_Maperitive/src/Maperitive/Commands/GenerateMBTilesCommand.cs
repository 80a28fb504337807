/*
 * Validates the user's options for the "generate-mbtiles" command, fills in any missing zoom
 * range, and starts a background task that renders the main map into an MBTiles file. Execute
 * calls VerifyParameters first, and that call can overwrite the minZoom and maxZoom fields with
 * derived values. Execute then copies those fields and the other arguments into a
 * TileGenerationSettings object. Nullable arguments that are left unset fall back to defaults. The
 * task is handed to the context's asynchronous executor, so Execute does not wait for the tiles to
 * be written.
 */
using System;
using System.IO;
using Brejc.Common.Commands;
using Brejc.Common.Tasks;
using Brejc.Geometry;
using Brejc.MapProjections;
using Brejc.Rasters;
using Karta;
using Karta.MapControlling;
using Karta.Services.Tiling;
using Karta.Services.Tiling.MBTiles;
using Maperitive.Processing;
#pragma warning disable 1591

namespace Maperitive.Commands
{
    [UserCommand(Alias = CommandAlias, Description = "generates map tiles that can be used by a web map server (in MBTiles format)", HelpLink = "GenerateMBTiles")]
    public class GenerateMBTilesCommand : UserCommandBase
    {
        public const string CommandAlias = "generate-mbtiles";
        private readonly ITaskFactory taskFactory;
        private readonly IMap map;
        private readonly Brejc.Common.Props.IUserSettings userSettings;
        private readonly CommandShellContext commandShellContext;
        private readonly Brejc.Common.FileSystem.IApplicationInfo applicationInfo;

		/// <summary>
		/// The default is a relative path under "Tiles". Execute resolves it through
		/// ConvertToFullPath, so it is relative to the command shell context rather than written
		/// literally.
		/// </summary>
		[UserCommandArgument(Name = "file", Description = "the name of the resulting MBTiles file", Optional=true)]
        public string TilesFileName
        {
            get;
            set;
        } = System.IO.Path.Combine("Tiles", "map.mbtiles");

		/// <summary>
		/// This argument is required. Execute only reads Bounds.BoundingRectangle.Bounds, so any
		/// geometry is reduced to its bounding rectangle for the rendering area.
		/// </summary>
		[UserCommandArgument(Name = "bounds", Description = "boundaries")]
		public IGeometryBounds Bounds
		{
			get;
			set;
		}

        /// <summary>
        /// The field is nullable so that VerifyParameters can tell whether the user supplied a
        /// minimum. When the user did not, VerifyParameters stores the derived value back into this
        /// same field.
        /// </summary>
        private int? minZoom;

		[UserCommandArgument(Name = "minzoom", Description = "minimum tiles zoom", Optional = true)]
	    public int? MinZoom 
		{
            get
            {
                return this.minZoom;
            }
            set
            {
                this.minZoom = value;
            }
		}

        private int? maxZoom;

		[UserCommandArgument(Name = "maxzoom", Description = "maximum tiles zoom", Optional = true)]
		public int? MaxZoom
		{
            get
            {
                return this.maxZoom;
            }
            set
            {
                this.maxZoom = value;
            }
		}

        [UserCommandArgument(Name = "bitmap-type", Description = "type of the bitmap (PNG or JPG); the default is PNG", Optional=true)]
        public string BitmapType
        {
            get;
            set;
        } = "PNG";

        /// <summary>
        /// Values other than 8 or 32 are rejected by VerifyParameters. The value is converted to
        /// the ColorDepth enum only after that check has passed.
        /// </summary>
        [UserCommandArgument(Name = "color-depth", Description = "color depth of the exported bitmap. Can be either 8 or 32 (the default is 32). Only works for PNGs. Doesn't work on Mono.", Optional = true)]
        public int ColorDepth
        {
            get;
            set;
        } = 32;

        /// <summary>
        /// An unset value is read with GetValueOrDefault, which means partial tiles are included.
        /// </summary>
        [UserCommandArgument(Name = "exclude-partial", Description = "specifies whether to use exclude tiles which are only partially covered by the border (these tiles are included by default).")]
        public bool? ExcludePartialTiles
        {
            get;
            set;
        }

        /// <summary>
        /// An unset value becomes 1 in Execute.
        /// </summary>
        [UserCommandArgument(Name = "subpixel", Description = "the rate of subpixel precision (integer value >= 1; the default value 1 means no subpixel precision)")]
        public int? SubpixelPrecision
        {
            get;
            set;
        }

        /// <summary>
        /// When this is unset, Execute does not touch the settings' Resolution, so whatever default
        /// TileGenerationSettings has is kept.
        /// </summary>
        [UserCommandArgument(Name = "resolution", Description = "the rate of tile resolution (integer value >= 1; the default value 1 means standard resolution - 256x256 pixels)")]
        public int? Resolution
        {
            get;
            set;
        }

        [UserCommandArgument(Name = "polyfile", Description = "the name of the polygon filter file to be used to limit generating tiles to only the areas inside the specified polygons.", Optional = true)]
        public string PolyFileName
        {
            get;
            set;
        }

        [UserCommandArgument(Name = "overlayer", Description = "specifies whether the tiles will be overlaid over some other Web map (through transparency). The default value is 'false', which means the map will be a base layer.", Optional = true)]
        public bool? IsOverlayer
        {
            get;
            set;
        }

        [UserCommandArgument(Name = "map-name", Description = "the name of the map which will be used in the map metadata", Optional = true)]
        public string MapName
        {
            get;
            set;
        }

        [UserCommandArgument(Name = "map-desc", Description = "the description of the map which will be used in the map metadata", Optional = true)]
        public string MapDescription
        {
            get;
            set;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="GenerateMBTilesCommand"/> class.
        /// </summary>
        /// <param name="taskFactory">The task factory.</param>
        /// <param name="userSettings">The user settings.</param>
        public GenerateMBTilesCommand(ITaskFactory taskFactory, IMainMapContext mainMapContext, Brejc.Common.Props.IUserSettings userSettings, CommandShellContext commandShellContext,
            Brejc.Common.FileSystem.IApplicationInfo applicationInfo)
        {
            this.taskFactory = taskFactory;
            this.map = mainMapContext.MainMap;
            this.userSettings = userSettings;
            this.commandShellContext = commandShellContext;
            this.applicationInfo = applicationInfo;
        }

        /// <summary>
        /// Executes this command.
        /// </summary>
        /// <param name="context">The context.</param>
        public override void Execute(ITaskExecutionContext context)
        {
            // This call must come first. The (int) casts below would throw on a null zoom, and
            // only VerifyParameters guarantees that both zoom values are set.
            this.VerifyParameters();
            IMBTilesGenerationTask mbtilesTask = this.taskFactory.CreateMBTilesGenerationTask();
            mbtilesTask.SourceMap = this.map;
            mbtilesTask.Settings = new TileGenerationSettings()
            {
                MapAttribution = this.map.AttributionText,
                MinZoom = (int)this.minZoom,
                MaxZoom = (int)this.maxZoom,
                RenderingBounds = this.Bounds.BoundingRectangle.Bounds,
                MBTilesFileName = this.commandShellContext.ConvertToFullPath(this.TilesFileName),
                UseFingerprinting = false,
                ExcludePartialTiles = this.ExcludePartialTiles.GetValueOrDefault(),
                SubpixelPrecision = this.SubpixelPrecision.GetValueOrDefault(defaultValue: 1),
                ColorDepth = ToColorDepthEnumValue(this.ColorDepth),
                BitmapType = this.BitmapType
            };
            // The optional settings below are assigned only when the user gave a value, so null
            // arguments do not overwrite the settings object's own values.
            if (this.Resolution.HasValue)
            {
                mbtilesTask.Settings.Resolution = this.Resolution.Value;
            }
            if (this.PolyFileName != null)
            {
                mbtilesTask.Settings.PolyFileName = this.commandShellContext.ConvertToFullPath(this.PolyFileName);
            }
            mbtilesTask.Settings.IsOverlayer = this.IsOverlayer.GetValueOrDefault();
            if (this.MapName != null)
            {
                mbtilesTask.Settings.MapName = this.MapName;
            }
            if (this.MapDescription != null)
            {
                mbtilesTask.Settings.MapDescription = this.MapDescription;
            }
            // The task is queued on the asynchronous executor. Validation errors are thrown before
            // this point, but rendering errors surface inside the task.
            context.GetAsynchronousTaskExecutor().BeginTask(mbtilesTask);
        }

        /// <summary>
        /// Completes the zoom range and validates the color depth and bitmap type. Both zoom fields
        /// are non-null afterwards. The zoom range is checked before the color depth and bitmap
        /// type, so it is the first error reported.
        /// </summary>
        private void VerifyParameters()
        {
            // With no zoom given, the range is taken from the current view. For a view zoom of
            // 14.6, the floor is 14, minZoom becomes max(0, 13) = 13 and maxZoom becomes min(user
            // MaxZoom setting, 17).
            if (!this.minZoom.HasValue && !this.maxZoom.HasValue)
            {
                double currentZoom = this.map.MapProjection.Observer.GetZoom();
                this.minZoom = (int)Math.Floor(currentZoom);
                this.minZoom = Math.Max(0, this.minZoom.Value - 1);
                this.maxZoom = (int)Math.Floor(currentZoom);
                this.maxZoom = Math.Min((int)this.userSettings.MaxZoom(), this.maxZoom.Value + 3);
            }
            else if (this.minZoom.HasValue && this.maxZoom.HasValue)
            {
                this.VerifyMinZoom();
                this.VerifyMaxZoom();
                // Both bounds are first checked individually against 0 and the MaxZoom setting.
                // Only then is their order compared, so an equal pair such as 12/12 is accepted.
                if (this.minZoom > this.maxZoom)
                {
                    throw new CommandExecutionException("maxzoom cannot be less than minzoom");
                }
            }
            else if (this.minZoom.HasValue)
            {
                this.VerifyMinZoom();
                // When only minzoom is given, four levels are produced where the setting allows.
                // For example, minzoom 5 gives maxzoom min(setting, 8).
                this.maxZoom = Math.Min((int)this.userSettings.MaxZoom(), this.minZoom.Value + 3);
            }
            else
            {
                this.VerifyMaxZoom();
                // When only maxzoom is given, minzoom goes three levels down, clamped at 0. For
                // example, maxzoom 2 gives min(0, -1) clamped to 0, so the range is 0..2.
                this.minZoom = Math.Max(0, this.maxZoom.Value - 3);
            }

            if (this.ColorDepth != 8 && this.ColorDepth != 32)
            {
                throw new CommandParsingException("Color depth can be 8 or 32.");
            }
            // This check runs after the 8-or-32 check, so on Mono the only value that reaches here
            // and fails is 8.
            if (this.ColorDepth != 32 && this.applicationInfo.IsMono)
            {
                throw new CommandExecutionException("Only 32-bit color depth is supported when running Maperitive on Mono. Sorry.");
            }

            // The comparison is case-insensitive, so "Png" and "JPG" both pass. Other spellings
            // such as "jpeg" are rejected.
            string normalizedBitmapType = this.BitmapType.ToLowerInvariant();

            if (normalizedBitmapType != "png" && normalizedBitmapType != "jpg")
            {
                throw new CommandExecutionException("Unsupported bitmap type. Only PNG and JPG are allowed.");
            }
        }

		/// <summary>
		/// Requires minZoom to hold a value and be within 0..MaxZoom setting inclusive. The caller
		/// only invokes it after checking HasValue.
		/// </summary>
		private void VerifyMinZoom()
		{
            if (this.minZoom.Value < 0)
            {
                throw new CommandExecutionException("minzoom has to be a non-negative value");
            }
            if (this.minZoom.Value > this.userSettings.MaxZoom())
            {
                throw new CommandExecutionException("minzoom cannot exceed {0}", this.userSettings.MaxZoom());
            }
		}

        /// <summary>
        /// This is the same range rule as VerifyMinZoom, applied to maxZoom.
        /// </summary>
        private void VerifyMaxZoom()
		{
            if (this.maxZoom.Value < 0)
            {
                throw new CommandExecutionException("maxzoom has to be a non-negative value");
            }
            if (this.maxZoom.Value > this.userSettings.MaxZoom())
            {
                throw new CommandExecutionException("maxzoom cannot exceed {0}", this.userSettings.MaxZoom());
            }
		}

        /// <summary>
        /// Maps the validated integer to the raster ColorDepth enum. The default branch is not
        /// reached from Execute because VerifyParameters already rejects every value except 8 and
        /// 32.
        /// </summary>
        private static ColorDepth ToColorDepthEnumValue(int value)
        {
            switch (value)
            {
                case 8: return Brejc.Rasters.ColorDepth.Depth8bit;
                case 32: return Brejc.Rasters.ColorDepth.Depth32bit;
                default: throw new ArgumentOutOfRangeException("value");
            }
        }
    }
}
