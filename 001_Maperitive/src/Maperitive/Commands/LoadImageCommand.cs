/*
 * Loads an image file as a map source, adds it as an image layer on the main map and zooms to the
 * image's extent. Execute runs the checks: an active ruleset must exist, the path is resolved
 * through the command shell, and the file must exist and be an image the loader recognises.
 * ExecuteTask then loads the source into a field, and AfterSuccess uses that field to build the
 * layer, apply the active rules, register it with its update watcher and record its index in the
 * shared map-layer parameter. The three steps must run in this order because each relies on state
 * set by the one before.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Brejc.Common.Commands;
using Brejc.Common.FileSystem;
using Brejc.Common.Tasks;
using Brejc.SpatialReferencing;
using Karta.DataSources;
using Karta.MapControlling;
using Karta.Scripting.Parameters;
using Maperitive.Services;
using Maperitive.Services.MapDataSourceLoading;

namespace Maperitive.Commands
{
    /// <summary>
    /// Attempts to load a map from a file.
    /// </summary>
    [UserCommand(Alias = CommandAlias, Description = "loads a image map source from a file")]
    public class LoadImageCommand : CommandTaskBase
    {
        public const string CommandAlias = "load-image";

        private readonly MappingShellContext mappingShellContext;
        private readonly ImageFileLoader imageFileLoader;
        private readonly IFileSystem fileSystem;
        private readonly IMapDataLayerRegistryParameter mapDataLayerRegistryParameter;
        private readonly IRenderingRulesetsRegistry renderingRulesetsRegistry;
        [SuppressMessage("Microsoft.Performance", "CA1823:AvoidUnusedPrivateFields")]
        private readonly FileSetScriptingParameter fileSetScriptingParameter;
        private readonly ISrsTransformationService srsTransformationService;
        private readonly Karta.IMap map;
        private readonly CommandShellContext commandShellContext;

        /// <summary>
        /// fileName holds the argument as typed; fullPath holds the resolved path that ExecuteTask
        /// reads.
        /// </summary>
        private string fileName;
        private string fullPath;
        /// <summary>
        /// Set by ExecuteTask and read by AfterSuccess.
        /// </summary>
        private Karta.IMapDataSource source;
        /// <summary>
        /// Defaults to true, so images go to the background unless the argument says otherwise.
        /// </summary>
        private bool drawInBackground = true;

        public LoadImageCommand(
            IMainMapContext mainMapContext,
            CommandShellContext commandShellContext,
            MappingShellContext mappingShellContext,
            ImageFileLoader imageFileLoader,
            IFileSystem fileSystem,
            IMapDataLayerRegistryParameter mapDataLayerRegistryParameter,
            IRenderingRulesetsRegistry renderingRulesetsRegistry,
            FileSetScriptingParameter fileSetScriptingParameter,
            ISrsTransformationService srsTransformationService)
        {
            this.map = mainMapContext.MainMap;
            this.commandShellContext = commandShellContext;
            this.mappingShellContext = mappingShellContext;
            this.imageFileLoader = imageFileLoader;
            this.fileSystem = fileSystem;
            this.mapDataLayerRegistryParameter = mapDataLayerRegistryParameter;
            this.renderingRulesetsRegistry = renderingRulesetsRegistry;
            this.fileSetScriptingParameter = fileSetScriptingParameter;
            this.srsTransformationService = srsTransformationService;
        }

        /// <summary>
        /// Full path to file.
        /// </summary>
        [UserCommandArgument(Name = "file", Description = "file name", Default = true)]
        public string FileName
        {
            get { return fileName; }
            set { fileName = value; }
        }

        /// <summary>
        /// Indicates whether to draw the image in the background or foreground layer.
        /// </summary>
        [UserCommandArgument(Name = "background", Description = "indicates whether the image should be drawn in the background or foreground", Optional = true)]
        public bool DrawInBackground
        {
            get { return drawInBackground; }
            set { drawInBackground = value; }
        }

        public override string Title
        {
            get { return "Loading Image"; }
        }

        public override bool RequiresUserInput()
        {
            return false;
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public override void Execute(ITaskExecutionContext context)
        {
            // Checked first because AfterSuccess applies the active ruleset's rules to the new
            // layer.
            this.AssertThereIsAnActiveRuleset();
            // The existence check, the format check and the load all use this resolved path.
            this.fullPath = this.commandShellContext.ConvertToFullPath(this.fileName);
            if (!this.fileSystem.DoesFileExist(this.fullPath))
            {
                throw new CommandExecutionException("The file does not exist");
            }
            if (!this.imageFileLoader.CanHandleFile(this.fullPath))
            {
                throw new CommandExecutionException("The file is not recognized as an image type");
            }

            // Every check above throws before any task starts, so a rejected file never creates a
            // layer.
            this.ExecuteTaskInlineOrOutline(context);
        }

        public override void ExecuteTask(ITaskExecutionContext context)
        {
            // Cleared first so a failed load does not leave a source from an earlier run.
            this.source = null;
            try
            {
                this.source = imageFileLoader.Load(this.fullPath, context);
            }
            catch (Exception ex)
            {
                // Any loader exception is reported as a command error carrying only the original
                // message.
                throw new CommandExecutionException("The file could not be loaded: {0}", ex.Message);
            }
        }

        public override void AfterSuccess(ITaskExecutionContext context, bool runningInsideScript)
        {
            IUpdateWatcher updateWatcher = this.imageFileLoader.GetUpdateWatcher(this.source);

            // The source is expected to create an ImageLayer, else the cast throws; rules and the
            // background flag are set before AddMapLayer so the layer joins the map already
            // configured.
            var imageLayer = (ImageLayer)this.source.CreateLayer();
            imageLayer.SetRules(this.renderingRulesetsRegistry.ActiveRuleset.Rules);
            imageLayer.DrawInBackground = this.DrawInBackground;
            this.mappingShellContext.AddMapLayer(imageLayer, updateWatcher);

            var imageIndex = this.map.GetIndexOfUserLayer(imageLayer);
            // Stores the new layer's index in the shared parameter that the index arguments of
            // remove-source and save-source name as their parameter type.
            this.mapDataLayerRegistryParameter.SetValue(imageIndex);

            var imageBbox = this.source.BoundingBox;
            // No zoom happens when the image has no bounding box or it is not set; otherwise the
            // box is transformed into the map's SRID first, so the zoom area is in the map's own
            // coordinates.
            if ((imageBbox != null) && (imageBbox.IsSet))
            {
                var transformedBbox = this.srsTransformationService.TransformBbox(imageBbox, this.map.Srid);
                this.map.MapProjection.CreateNavigator().ZoomToArea(transformedBbox.Bounds, 1.01f);
            }

            // The base AfterSuccess runs last, after the layer is in place.
            base.AfterSuccess(context, runningInsideScript);
        }

        private void AssertThereIsAnActiveRuleset()
        {
            // Both an absent active ruleset and one without rules count as not loaded.
            if (this.renderingRulesetsRegistry.ActiveRuleset == null || this.renderingRulesetsRegistry.ActiveRuleset.Rules == null)
            {
                throw new CommandExecutionException("You have not loaded any rulesets.");
            }
        }
    }
}
