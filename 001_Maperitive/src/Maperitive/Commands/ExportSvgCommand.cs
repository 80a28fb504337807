/*
 * Exports the main map as an SVG file, or a compressed SVGZ file, through a shell command. Execute
 * first rejects conflicting arguments. It then builds a printing projection, from explicit
 * printing bounds or else from the current viewport, and stores it in printingProjectionData. The
 * task body paints a copy of the map with that projection into a paint document, converts it to an
 * SVG DOM with an Inkscape or Illustrator converter, and writes it out. Along the way it fills the
 * shared file set parameter with the written file and any images copied next to it. It also
 * rewrites svgFileName into the final full path that is reported on success.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using Brejc.Cartography;
using Brejc.Cartography.Printing;
using Brejc.Common.Commands;
using Brejc.Common.FileSystem;
using Brejc.Common.Misc;
using Brejc.Common.Tasks;
using Brejc.Geometry;
using Brejc.MapProjections;
using Karta;
using Karta.MapControlling;
using Karta.MapPainting;
using Karta.Painting;
using Karta.Painting.DocPainting;
using Karta.Painting.Svg;
using Karta.Painting.Svg.SvgDom;
using Karta.Painting.Svg.SvgXml;
using Karta.Scripting.Parameters;

namespace Maperitive.Commands
{
    [UserCommand(Alias = CommandAlias, Description = "exports the current map view to a SVG file", HelpLink = "ExportSvg")]
    public class ExportSvgCommand : CommandTaskBase
    {
        public const string CommandAlias = "export-svg";
        private readonly CommandShellContext commandShellContext;
        private SvgCompatibilityMode compatibilityMode;
        private readonly FileSetScriptingParameter fileSetScriptingParameter;
        private readonly PrintingBoundsScriptingParameter printingBoundsScriptingParameter;
        private readonly IFileSystem fileSystem;
        private readonly IMap map;
        /// <summary>
        /// At most one of mapScale and zoom may be given by the user; ValidateArgs rejects the pair
        /// before any projection is built.
        /// </summary>
        private double? mapScale;
        private readonly IMapPainter mapPainter;
        private readonly IPainterFactory painterFactory;
        private readonly ISvgConvertersFactory svgConvertersFactory;
        /// <summary>
        /// Starts as a path relative to the shell's current directory. SaveSvgDocument replaces it
        /// with the full path, and with a .svgz extension when compressing, so AfterSuccess reports
        /// the file actually written.
        /// </summary>
        private string svgFileName = Path.Combine("output", "output.svg");
        private float? renderingScale;
        /// <summary>
        /// Besides the user argument, ConstructPrintingProjection may fill this with the current
        /// view's zoom when no printing bounds were set explicitly and neither zoom nor map scale
        /// was given.
        /// </summary>
        private double? zoom;
        /// <summary>
        /// Built in Execute by ConstructPrintingProjection and read by DrawAndExportMap, so Execute
        /// has to run before the task body.
        /// </summary>
        private PrintingProjectionData printingProjectionData;

        public ExportSvgCommand(IMainMapContext mainMapContext, IMapPainter mapPainter, IPainterFactory painterFactory,
                                ISvgConvertersFactory svgConvertersFactory, IFileSystem fileSystem,
                                CommandShellContext commandShellContext, FileSetScriptingParameter fileSetScriptingParameter,
                                PrintingBoundsScriptingParameter printingBoundsScriptingParameter)
        {
            this.map = mainMapContext.MainMap;
            this.mapPainter = mapPainter;
            this.painterFactory = painterFactory;
            this.svgConvertersFactory = svgConvertersFactory;
            this.fileSystem = fileSystem;
            this.commandShellContext = commandShellContext;
            this.fileSetScriptingParameter = fileSetScriptingParameter;
            this.printingBoundsScriptingParameter = printingBoundsScriptingParameter;
            // Image copying is on unless the copy-images argument turns it off.
            this.CopyImages = true;
        }

        public override string Title
        {
            get { return "Exporting SVG"; }
        }

        public Bounds2 CoordsBounds { get; set; }

        [UserCommandArgument(Name = "zoom", Description = "zoom level")]
        public double? Zoom
        {
            get
            {
                return this.zoom;
            }
            set
            {
                this.zoom = value;
            }
        }

        [UserCommandArgument(Name = "file", Description = "SVG file name", Optional = true, Default = true)]
        public string SvgFileName
        {
            get
            {
                return this.svgFileName;
            }
            set
            {
                this.svgFileName = value;
            }
        }

        [UserCommandArgument(Name = "compatibility", Description = "SVG compatibility mode", Optional = true)]
        public SvgCompatibilityMode CompatibilityMode
        {
            get
            {
                return this.compatibilityMode;
            }
            set
            {
                this.compatibilityMode = value;
            }
        }

        [UserCommandArgument(Name = "compress", Description ="specifies whether to compress the SVG into SVGZ file", Optional = true)]
        public bool Compressed { get; set; }

        [UserCommandArgument(Name = "copy-images",
            Description = "specifies whether to copy any images used by SVG next to the output SVG file",
            Optional = true)]
        public bool CopyImages { get; set; }

        [UserCommandArgument(Name = "map-scale", Description = "map scale to use when exporting")]
        public double? MapScale
        {
            get
            {
                return this.mapScale;
            }
            set
            {
                this.mapScale = value;
            }
        }

        [UserCommandArgument(Name = "scale", Description = "graphics scale to use when exporting", Optional = true)]
        public float? RenderingScale
        {
            get
            {
                return this.renderingScale;
            }
            set
            {
                this.renderingScale = value;
            }
        }

        [UserCommandArgument(Name = "ai-autorescale",
            Description = "specifies whether to auto-rescale the SVG if it is too big for Adobe Illustrator (default value is false)",
            Optional = true)]
        public bool IllustratorAutoRescale { get; set; }

        [UserCommandArgument(Name = "precision-typo",
            Description = "specifies whether to use precision typography (default value is false)",
            Optional = true)]
        public bool UsePrecisionTypography { get; set; }

        /// <summary>
        /// Falls back to 1 when no scale argument was given and is used only to build the
        /// projection; GenerateSvgDocument passes a rendering scale to the SVG settings only when
        /// one was set explicitly.
        /// </summary>
        private float ActualRenderingScale
        {
            get
            {
                if (this.RenderingScale.HasValue)
                {
                    return this.RenderingScale.Value;
                }
                return 1;
            }
        }

        /// <summary>
        /// Argument checks and projection building run here, before the task is run inline or
        /// outline, so argument errors surface before any painting starts.
        /// </summary>
        public override void Execute(ITaskExecutionContext context)
        {
            ValidateArgs();
            ConstructPrintingProjection();
            this.ExecuteTaskInlineOrOutline(context);
        }

        public override bool RequiresUserInput()
        {
            return false;
        }

        private void ValidateArgs()
        {
            if (this.zoom.HasValue && this.mapScale.HasValue)
            {
                throw new CommandParsingException("You cannot specify both the zoom and the map-scale parameters.");
            }
        }

        private void ConstructPrintingProjection()
        {
            IPrintingBounds printingBounds;
            // Explicit printing bounds take precedence over the on-screen viewport.
            if (this.printingBoundsScriptingParameter.IsExplicitlySet)
            {
                printingBounds = this.printingBoundsScriptingParameter.FetchPrintingBounds();
            }
            else
            {
                IMapViewport viewport = this.map.MapProjection.Viewport;
                printingBounds = this.map.MapProjection.CreatePrintingBounds();
                // The viewport's logical rectangle, from (X, Y) to (X + LogicalWidth, Y +
                // LogicalHeight), becomes the printed area, so the export covers what is on
                // screen.
                printingBounds.SetPrintingBoundsUsingViewBounds(viewport.X, viewport.Y, viewport.X + viewport.LogicalWidth, viewport.Y + viewport.LogicalHeight);
                // With neither zoom nor map scale given, the current observer zoom is stored, so
                // the export keeps the on-screen level of detail.
                if (!this.mapScale.HasValue && !this.zoom.HasValue)
                {
                    this.zoom = this.map.MapProjection.Observer.GetZoom();
                }
            }
            // Both known modes pass the zoom if it is set, otherwise the map scale, and leave the
            // first two arguments null; any other mode ends in InvalidOperationException.
            switch (printingBounds.DefinitionMode)
            {
                case PrintingBoundsDefinitionMode.FixedPaperSize:
                    if (this.zoom.HasValue)
                    {
                        this.printingProjectionData = printingBounds.ConstructPrintingProjection(null, null, this.zoom, null, this.ActualRenderingScale);
                    }
                    else if (this.mapScale.HasValue)
                    {
                        this.printingProjectionData = printingBounds.ConstructPrintingProjection(null, null, null, this.mapScale.Value, this.ActualRenderingScale);
                    }
                    else
                    {
                        // Reached only with explicit printing bounds and no zoom or map scale,
                        // because the viewport branch always leaves one of the two set.
                        this.printingProjectionData = printingBounds.ConstructPrintingProjection(null, null, null, null, this.ActualRenderingScale);
                    }
                    break;
                case PrintingBoundsDefinitionMode.FixedMap:
                    int paramCount = 0;
                    if (this.mapScale.HasValue)
                    {
                        paramCount++;
                    }
                    if (this.zoom.HasValue)
                    {
                        paramCount++;
                    }
                    if (paramCount > 1)
                    {
                        throw new CommandParsingException("You can only set one of the following parameters when the map area has already been fixed: bitmap width, bitmap height, map scale or zoom.");
                    }
                    if (this.zoom.HasValue)
                    {
                        this.printingProjectionData = printingBounds.ConstructPrintingProjection(null, null, this.zoom, null, this.ActualRenderingScale);
                    }
                    else if (this.mapScale.HasValue)
                    {
                        this.printingProjectionData = printingBounds.ConstructPrintingProjection(null, null, null, this.mapScale.Value, this.ActualRenderingScale);
                    }
                    else
                    {
                        // Without zoom or map scale, the current observer zoom is passed directly
                        // and is not stored in the zoom field.
                        this.printingProjectionData = printingBounds.ConstructPrintingProjection(null, null, this.map.MapProjection.Observer.GetZoom(), null, this.ActualRenderingScale);
                    }
                    break;
                default:
                    throw new InvalidOperationException("BUG");
            }
        }

        public override void ExecuteTask(ITaskExecutionContext context)
        {
            DrawAndExportMap(context);
        }

        private void DrawAndExportMap(ITaskExecutionContext context)
        {
            context.Write("Preparing the SVG...");
            // The doc painter comes from the factory and is wrapped in a lease with that factory.
            // The lease stays open through conversion and saving because its paint document is
            // read after the map copy has been disposed.
            using (FactoryLease<IMapPaintDocPainter> mapPainterLease = new FactoryLease<IMapPaintDocPainter>(this.painterFactory.CreateMapPaintDocPainter(), this.painterFactory))
            {
                // A disposable copy of the map receives the printing projection, so the export
                // leaves the main map's own projection untouched.
                using (IMap mapCopy = map.CreateCopy())
                {
                    mapCopy.MapProjection = this.printingProjectionData.Projection;
                    MapRenderingSettings mapRenderingSettings = new MapRenderingSettings();
                    mapRenderingSettings.PolygonSimplificationTolerance = 0;
                    this.mapPainter.PaintMap(mapCopy, mapPainterLease.Obj, null, mapRenderingSettings);
                }
                // AutoScale is requested only when ai-autorescale is set, and it reaches only the
                // Illustrator converter; the Inkscape converter takes no scaling mode.
                SvgIllustratorRenderingScalingMode illustratorScalingMode = SvgIllustratorRenderingScalingMode.None;
                if (this.IllustratorAutoRescale)
                {
                    illustratorScalingMode = SvgIllustratorRenderingScalingMode.AutoScale;
                }
                // Declared outside the try so the finally block can hand the converter back to the
                // factory even when conversion or saving throws; it stays null if creation fails.
                ISvgConverter svgConverter = null;
                try
                {
                    // Inkscape mode gets its own converter, and every other compatibility mode
                    // uses the Illustrator converter.
                    if (this.compatibilityMode == SvgCompatibilityMode.Inkscape)
                    {
                        svgConverter = this.svgConvertersFactory.CreateSvgConverterForInkscape();
                    }
                    else
                    {
                        svgConverter = this.svgConvertersFactory.CreateSvgConverterForIllustrator(illustratorScalingMode);
                    }
                    ISvgDocument doc = GenerateSvgDocument(mapPainterLease.Obj.Document, svgConverter);
                    SaveSvgDocument(doc, svgConverter, context);
                }
                finally
                {
                    if (svgConverter != null)
                    {
                        this.svgConvertersFactory.Destroy(svgConverter);
                    }
                }
            }
        }

        private ISvgDocument GenerateSvgDocument(MapPaintDocument mapPaintDocument, ISvgConverter svgConverter)
        {
            SvgGeneratorSettings settings = new SvgGeneratorSettings();
            // When copying images, external image references are made local and aimed at the
            // output file's folder, and CopyExternalImages later fills that folder.
            if (this.CopyImages)
            {
                settings.MakeExternalImageReferencesLocal = true;
                settings.ExternalImagesDestinationDir = OutputDirFullPath;
            }
            settings.UsePrecisionTypography = this.UsePrecisionTypography;
            if (this.renderingScale.HasValue)
            {
                settings.RenderingScale = this.renderingScale.Value;
            }
            return svgConverter.ConvertToSvg(mapPaintDocument, settings);
        }

        private void SaveSvgDocument(ISvgDocument svgDoc, ISvgConverter svgConverter, ITaskExecutionContext context)
        {
            ISvgWriter svgWriter = new SvgXmlWriter(this.compatibilityMode, this.fileSystem);
            // From here on the field holds the full path, which OutputDirFullPath and AfterSuccess
            // then see.
            svgFileName = this.commandShellContext.ConvertToFullPath(this.svgFileName);
            // The file set is reset so it lists only this export's outputs: first the SVG file,
            // then each image copied.
            this.fileSetScriptingParameter.FileSet.ClearList();
            this.fileSetScriptingParameter.FileSet.SetFile(this.svgFileName);
            this.fileSystem.EnsureDirectoryExists(Path.GetDirectoryName(svgFileName));
            // Only a .svg extension, in any letter case, is switched to .svgz. For example,
            // output.svg becomes output.svgz, while map.xml keeps its name but is still written
            // compressed.
            if (this.Compressed
                && string.Equals(Path.GetExtension(this.svgFileName), ".svg", StringComparison.OrdinalIgnoreCase))
            {
                this.svgFileName = Path.ChangeExtension(this.svgFileName, ".svgz");
                this.fileSetScriptingParameter.FileSet.SetFile(this.svgFileName);
            }
            context.Write("Saving SVG to file '{0}'", this.svgFileName);
            svgWriter.Write(svgDoc, this.svgFileName, this.Compressed);
            // Images are copied only after the SVG is written, using the source-to-target pairs
            // the converter recorded during conversion.
            if (this.CopyImages)
            {
                CopyExternalImages(context, svgConverter);
            }
        }

        private void CopyExternalImages(ITaskExecutionContext context, ISvgConverter svgConverter)
        {
            // Each pair maps a source image path to its target path. A missing source is reported
            // and skipped without failing the export, and only targets that were actually copied
            // join the file set.
            foreach (KeyValuePair<string, string> imageItem in svgConverter.ListExternalImagesUsed())
            {
                string sourceFile = imageItem.Key;
                string targetFile = imageItem.Value;
                context.Write("Copying image '{0}' to '{1}'", sourceFile, targetFile);
                // The target directory is created before the source is checked, so it exists even
                // when the source image is missing.
                this.fileSystem.EnsureDirectoryExists(Path.GetDirectoryName(targetFile));
                if (!this.fileSystem.DoesFileExist(sourceFile))
                {
                    context.Write("Image '{0}' does not exist, skipping it", sourceFile);
                    continue;
                }
                this.fileSystem.CopyFile(sourceFile, targetFile);
                this.fileSetScriptingParameter.FileSet.AddFile(targetFile);
            }
        }

        /// <summary>
        /// Converts svgFileName itself, so it gives the same folder whether it runs before or after
        /// SaveSvgDocument makes the name absolute.
        /// </summary>
        private string OutputDirFullPath
        {
            get
            {
                return Path.GetDirectoryName(this.commandShellContext.ConvertToFullPath(this.svgFileName));
            }
        }

        /// <summary>
        /// Reports svgFileName, which by now is the full path and, when compression renamed it,
        /// carries the .svgz extension.
        /// </summary>
        public override void AfterSuccess(ITaskExecutionContext context, bool runningInsideScript)
        {
            context.Write("Exported SVG to {0}", this.svgFileName);
            base.AfterSuccess(context, runningInsideScript);
        }
    }
}
