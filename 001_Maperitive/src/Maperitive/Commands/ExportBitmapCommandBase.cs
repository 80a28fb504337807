/*
 * Shared machinery for commands that render the map to a bitmap; subclasses call ValidateArgs,
 * then ConstructPrintingProjection, then ExportBitmap. ValidateArgs rejects conflicting size,
 * scale and color-depth arguments. ConstructPrintingProjection turns the printing bounds plus the
 * width, height, zoom or map-scale arguments into PrintingProjectionData. ExportBitmap renders a
 * copy of the map with that projection through the exporter. ActualRenderingScale multiplies scale
 * or dpi by the subpixel rate, and the same rate later divides the rendered size back down to the
 * file size.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using Brejc.Cartography;
using Brejc.Cartography.Printing;
using Brejc.Common.Commands;
using Brejc.Common.FileSystem;
using Brejc.Common.Tasks;
using Brejc.MapProjections;
using Brejc.Rasters;
using Karta.MapControlling;
using Karta.Scripting.Parameters;
using Karta.Services;

namespace Maperitive.Commands
{
    /// <summary>
    /// Abstract base class for export bitmap commands.
    /// </summary>
    public abstract class ExportBitmapCommandBase : CommandTaskBase
    {
        private readonly IApplicationInfo applicationInfo;
        
        /// <summary>
        /// Nullable arguments: null means the argument was not given. The methods below branch on
        /// which of them are present.
        /// </summary>
        private int? bitmapWidth;
        private int? bitmapHeight;
        private float? dpi;
        private float? scale;
        private int? subpixelPrecision;
        private double? mapScale;
        private double? zoom;

        protected ExportBitmapCommandBase(IMainMapContext mainMapContext, IMapBitmapExporter exporter, CommandShellContext commandShellContext, FileSetScriptingParameter fileSetScriptingParameter,
            PrintingBoundsScriptingParameter printingBoundsScriptingParameter, IApplicationInfo applicationInfo)
        {
            this.Map = mainMapContext.MainMap;
            this.Exporter = exporter;
            this.CommandShellContext = commandShellContext;
            this.FileSetScriptingParameter = fileSetScriptingParameter;
            this.PrintingBoundsScriptingParameter = printingBoundsScriptingParameter;
            this.applicationInfo = applicationInfo;
        }

        protected Karta.IMap Map
        {
            get;
            private set;
        }

        protected IMapBitmapExporter Exporter
        {
            get;
            private set;
        }

        protected CommandShellContext CommandShellContext
        {
            get;
            private set;
        }

        protected FileSetScriptingParameter FileSetScriptingParameter
        {
            get;
            private set;
        }

        protected PrintingBoundsScriptingParameter PrintingBoundsScriptingParameter
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets or sets the bitmap.
        /// </summary>
        [UserCommandArgument(Name = "width", Description = "bitmap width")]
        public int? BitmapWidth
        {
            get
            {
                return bitmapWidth;
            }
            set
            {
                bitmapWidth = value;
            }
        }

        /// <summary>
        /// Gets or sets the height of the bitmap.
        /// </summary>
        [UserCommandArgument(Name = "height", Description = "bitmap height")]
        public int? BitmapHeight
        {
            get
            {
                return bitmapHeight;
            }
            set
            {
                bitmapHeight = value;
            }
        }

        /// <summary>
        /// Gets or sets map scale.
        /// </summary>
        [UserCommandArgument(Name = "map-scale", Description = "map scale to use when exporting")]
        public double? MapScale
        {
            get
            {
                return mapScale;
            }
            set
            {
                mapScale = value;
            }
        }

        /// <summary>
        /// Gets or sets the graphics scale.
        /// </summary>
        [UserCommandArgument(Name = "scale", Description = "graphics scale to use when exporting")]
        public float? Scale
        {
            get
            {
                return scale;
            }
            set
            {
                scale = value;
            }
        }

        /// <summary>
        /// Gets or sets the subpixel precision rate (higher value means higher quality and slower rendering).
        /// </summary>
        [UserCommandArgument(Name = "subpixel", Description = "the rate of subpixel precision (integer value >= 1; the default value 1 means no subpixel precision)")]
        public int? SubpixelPrecision
        {
            get
            {
                return subpixelPrecision;
            }
            set
            {
                subpixelPrecision = value;
            }
        }

        /// <summary>
        /// Gets or sets the DPI.
        /// </summary>
        [UserCommandArgument(Name = "dpi", Description = "DPI to use when exporting")]
        public float? Dpi
        {
            get
            {
                return dpi;
            }
            set
            {
                dpi = value;
            }
        }

        /// <summary>
        /// Gets or sets the zoom.
        /// </summary>
        /// <value></value>
        [UserCommandArgument(Name = "zoom", Description = "zoom level to use when exporting")]
        public double? Zoom
        {
            get
            {
                return zoom;
            }
            set
            {
                zoom = value;
            }
        }

        /// <summary>
        /// A caller may set this beforehand. ConstructPrintingProjection keeps a non-null value,
        /// except when both width and height are given without explicit printing bounds, in which
        /// case it replaces it.
        /// </summary>
        public IPrintingBounds PrintingBounds
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the color depth in which the bitmap has to be generated. The value can be either 8 or 32. The default value is 32.
        /// </summary>
        [UserCommandArgument(Name = "color-depth", Description = "color depth of the exported bitmap. Can be either 8 or 32 (the default is 32). Only works for PNGs. Doesn't work on Mono.", Optional = true)]
        public int ColorDepth
        {
            // Defaults to 32. ValidateArgs accepts only 8 or 32, and ToColorDepthEnumValue maps
            // these to the raster enum.
            get;
            set;
        } = 32;

        /// <summary>
        /// Null until ConstructPrintingProjection runs. ExportBitmap and subclasses read it, so it
        /// must be built before them.
        /// </summary>
        protected PrintingProjectionData PrintingProjectionData
        {
            get;
            private set;
        }

        /// <summary>
        /// An explicit scale takes precedence over dpi, dpi is divided by 100, and the subpixel
        /// rate multiplies the result. Example: dpi 300 with subpixel 2 gives 3.0 × 2 = 6.0; scale
        /// 1.5 alone gives 1.5; nothing set gives 1.
        /// </summary>
        protected float ActualRenderingScale
        {
            get
            {
                float actualScale = 1F;
                if (scale != null)
                {
                    actualScale = scale.Value;
                }
                else if (dpi != null)
                {
                    actualScale = (float)(dpi.Value / 100.0);
                }
                if (subpixelPrecision != null)
                {
                    actualScale *= subpixelPrecision.Value;
                }
                return actualScale;
            }
        }

        /// <summary>
        /// Throws on the first rule broken, checked in this order: subpixel at least 1, not both
        /// zoom and map-scale, not both scale and dpi, color depth 8 or 32, and 8-bit only when not
        /// on Mono.
        /// </summary>
        protected virtual void ValidateArgs()
        {
            if (subpixelPrecision != null && subpixelPrecision < 1)
            {
                throw new CommandParsingException("subpixel precision has to be a value greater than or equal to 1.");
            }
            if (zoom != null && mapScale != null)
            {
                throw new CommandParsingException("You cannot specify both the zoom and the map-scale parameters.");
            }
            if (scale != null && dpi != null)
            {
                throw new CommandParsingException("You cannot specify both the scale and the dpi parameters.");
            }
            if (ColorDepth != 8 && ColorDepth != 32)
            {
                throw new CommandParsingException("Color depth can be 8 or 32.");
            }
            // Reached only with ColorDepth 8, because any other value failed the check above.
            if (ColorDepth != 32 && applicationInfo.IsMono)
            {
                throw new CommandExecutionException("Only 32-bit color depth is supported when running Maperitive on Mono. Sorry.");
            }
        }

        protected void ConstructPrintingProjection()
        {
            // When both width and height are given and no printing bounds were explicitly set, the
            // area is centered on the current view with exactly the bitmap's size in logical
            // units. This path returns early, so the definition-mode switch below and its argument
            // limits are skipped.
            if (PrintingBoundsScriptingParameter.IsExplicitlySet == false && bitmapWidth != null && bitmapHeight != null)
            {
                var viewport = this.Map.MapProjection.Viewport;
                PrintingBounds = this.Map.MapProjection.CreatePrintingBounds();
                float halfWidth = (float)bitmapWidth.Value / 2;
                float halfHeight = (float)bitmapHeight.Value / 2;
                // Example: an 800×600 bitmap around a view center of (500, 400) gives the view
                // bounds left 100, top 100, right 900, bottom 700.
                float viewCenterX = viewport.LogicalCenterX();
                float viewCenterY = viewport.LogicalCenterY();
                float viewLeft = viewCenterX - halfWidth;
                float viewTop = viewCenterY - halfHeight;
                float viewRight = viewLeft + bitmapWidth.Value;
                float viewBottom = viewTop + bitmapHeight.Value;
                PrintingBounds.SetPrintingBoundsUsingViewBounds(viewLeft, viewTop, viewRight, viewBottom);
                // Only the width is passed here; the height entered through the view bounds set
                // just above.
                PrintingProjectionData = PrintingBounds.ConstructPrintingProjection(bitmapWidth, null, null, null, this.ActualRenderingScale);
                // Zoom or map scale is applied afterwards through the navigator. ValidateArgs
                // allows at most one of them to be set.
                if (zoom != null)
                {
                    PrintingProjectionData.Navigator.SetZoom(this.zoom.Value);
                }
                if (mapScale != null)
                {
                    // Setting a map scale needs a DPI. Without the dpi argument, 100 is used, the
                    // same base that ActualRenderingScale divides by.
                    double dataDpi = dpi != null ? dpi.Value : 100.0;
                    PrintingProjectionData.Navigator.SetMapScale(this.MapScale.Value, dataDpi);
                }
                return;
            }
            // PrintingBounds is built only when it is absent: from the explicit scripting
            // parameter, or else from the whole current viewport.
            if (PrintingBounds == null)
            {
                if (PrintingBoundsScriptingParameter.IsExplicitlySet)
                {
                    PrintingBounds = PrintingBoundsScriptingParameter.FetchPrintingBounds();
                }
                else
                {
                    var viewport = this.Map.MapProjection.Viewport;
                    PrintingBounds = this.Map.MapProjection.CreatePrintingBounds();
                    PrintingBounds.SetPrintingBoundsUsingViewBounds(viewport.X, viewport.Y, viewport.X+viewport.LogicalWidth, viewport.Y+viewport.LogicalHeight);
                    // With no width, height, map-scale or zoom argument, the current map zoom is
                    // stored in the zoom field. The export then matches the on-screen zoom, and
                    // the field stays set on this instance afterwards.
                    if (bitmapWidth == null && bitmapHeight == null && mapScale == null && zoom == null)
                    {
                        zoom = this.Map.MapProjection.Observer.GetZoom();
                    }
                }
            }
            // The definition mode of the bounds decides which arguments may determine the output
            // size.
            switch (PrintingBounds.DefinitionMode)
            {
                case PrintingBoundsDefinitionMode.FixedPaperSize:
                    // With a fixed paper size, width and height are rejected. Zoom is used before
                    // map scale, and with neither set the projection comes from the paper size
                    // alone.
                    if (BitmapWidth != null || BitmapHeight != null)
                    {
                        throw new CommandParsingException("You cannot specify the bitmap width or height when a fixed paper size is used.");
                    }
                    if (zoom != null)
                    {
                        PrintingProjectionData = PrintingBounds.ConstructPrintingProjection(null, null, zoom, null, this.ActualRenderingScale);
                    }
                    else if (mapScale != null)
                    {
                        PrintingProjectionData = PrintingBounds.ConstructPrintingProjection(null, null, null, mapScale, this.ActualRenderingScale);
                    }
                    else
                    {
                        PrintingProjectionData = PrintingBounds.ConstructPrintingProjection(null, null, null, null, this.ActualRenderingScale);
                    }
                    break;
                case PrintingBoundsDefinitionMode.FixedMap:
                    // With a fixed map area, at most one of width, height, map scale and zoom may
                    // be given. Example: width 1000 together with zoom 14 counts 2 and throws.
                    int specifiedParams = 0;
                    if (bitmapWidth != null)
                    {
                        specifiedParams++;
                    }
                    if (bitmapHeight != null)
                    {
                        specifiedParams++;
                    }
                    if (mapScale != null)
                    {
                        specifiedParams++;
                    }
                    if (zoom != null)
                    {
                        specifiedParams++;
                    }
                    if (specifiedParams > 1)
                    {
                        throw new CommandParsingException("You can only set one of the following parameters when the map area has already been fixed: bitmap width, bitmap height, map scale or zoom.");
                    }
                    // fix one dimension
                    if (this.bitmapWidth != null)
                    {
                        PrintingProjectionData = PrintingBounds.ConstructPrintingProjection(bitmapWidth, null, null, null, this.ActualRenderingScale);
                    }
                    else if (this.BitmapHeight != null)
                    {
                        PrintingProjectionData = PrintingBounds.ConstructPrintingProjection(null, BitmapHeight, null, null, this.ActualRenderingScale);
                    }
                    else if (zoom != null)
                    {
                        PrintingProjectionData = PrintingBounds.ConstructPrintingProjection(null, null, this.zoom, null, this.ActualRenderingScale);
                    }
                    else if (MapScale != null)
                    {
                        PrintingProjectionData = PrintingBounds.ConstructPrintingProjection(null, null, null, this.mapScale, this.ActualRenderingScale);
                    }
                    else
                    {
                        PrintingProjectionData = PrintingBounds.ConstructPrintingProjection(null, null, this.Map.MapProjection.Observer.GetZoom(), null, this.ActualRenderingScale);
                    }
                    break;
                default:
                    throw new InvalidOperationException("BUG");
            }
        }

        [SuppressMessage("Microsoft.Design", "CA1021:AvoidOutParameters", MessageId = "5#")]
        protected IBitmapRaster ExportBitmap(ITaskExecutionContext context, string bitmapFullPath, bool generateKml, bool generateOzi, bool generateWorldFile, out IList<string> generatedFiles)
        {
            try
            {
                using (Karta.IMap exportMap = this.Map.CreateCopy())
                {
                    // The viewport's scaled size includes the subpixel rate, and dividing by that
                    // rate gives the file size. Example: a scaled width of 2000 with subpixel 2
                    // gives a 1000-pixel-wide file; integer division drops any remainder.
                    int bmpWidth = (int)this.PrintingProjectionData.Viewport.ScaledWidth;
                    int bmpHeight = (int)this.PrintingProjectionData.Viewport.ScaledHeight;
                    // A missing subpixel argument counts as 1, so the division leaves the size
                    // unchanged.
                    var subpixelPrecision = this.subpixelPrecision ?? 1;
                    int targetBmpWidth = bmpWidth / subpixelPrecision;
                    int targetBmpHeight = bmpHeight / subpixelPrecision;

                    exportMap.MapProjection = this.PrintingProjectionData.Projection;
                    // The arguments come in path, width, height, zoom order, while the format
                    // string puts the zoom first through index 3.
                    context.Write("Exporting map at zoom level {3:N2} as bitmap ({1}x{2}) to file '{0}'", bitmapFullPath, targetBmpWidth, targetBmpHeight, PrintingProjectionData.Navigator.ZoomFactor);
                    if (exportMap.HasWebLayers(true))
                    {
                        context.LogWarn("WARNING: The map uses web sources, so the exporting could be very slow!");
                    }
                    // The warning tests the larger internal rendering size, not the target size,
                    // because the message is about the size needed for processing.
                    if (bmpWidth >= 10000 || bmpHeight >= 10000)
                    {
                        context.LogWarn("WARNING: The actual bitmap size ({0}x{1}) needed for processing is pretty big, there is no guarantee this will work.", bmpWidth, bmpHeight);
                    }
                    var saveSettings = new BitmapFileSaveSettings() { ColorDepth = ToColorDepthEnumValue(ColorDepth) };
                    var exportSettings = new MapBitmapExportingSettings()
                    {
                        SubpixelPrecision = subpixelPrecision,
                        GenerateKml = generateKml,
                        GenerateOziMap = generateOzi,
                        GenerateWorldFile = generateWorldFile
                    };
                    IBitmapRaster bitmap = this.Exporter.Export(bitmapFullPath, exportMap, this.PrintingProjectionData, saveSettings, exportSettings, out generatedFiles);
                    context.Write("Exported bitmap to {0}", bitmapFullPath);
                    return bitmap;
                }
            }
            catch (MapBitmapExportingException exc)
            {
                throw new CommandExecutionException("ERROR: {0}", exc.Message);
            }
            catch (NotSupportedException exc)
            {
                throw new CommandExecutionException("ERROR: {0}", exc.Message);
            }
        }

        /// <summary>
        /// Only 8 and 32 are mapped. ValidateArgs already limits ColorDepth to these values, so the
        /// default branch throws only if ExportBitmap runs without that check.
        /// </summary>
        private static ColorDepth ToColorDepthEnumValue(int value)
        {
            switch(value)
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
