// The generate-contours task: reads the DEM for the bounds, traces the contour lines and adds them to the map as a layer.
using Brejc.Common.Tasks;
using Brejc.DemLibrary.Isopleting;
using Brejc.Geometry;
using Brejc.Geometry.Contours;
using Brejc.Rasters;
using Karta;
using Karta.DataSources;
using Karta.DataSources.Contours;
using Karta.MapControlling;
using Karta.Scripting.Parameters;
using Maperitive.Services;

namespace Maperitive.Processing.Tasks
{
    /// <summary>
    /// Fetches the DEM raster for Bounds from RasterSource and traces contours every
    /// ElevationInterval, limited by the optional MinElevation and MaxElevation. It then adds the
    /// result to the main map as a new user layer. RasterSource and Bounds must be set before
    /// ExecuteTask runs, because nothing here checks or defaults them.
    /// </summary>
    public class GenerateReliefContoursTask : TaskBase
    {
        private readonly IMap map;
        private readonly IMapDataSourceFactory mapDataSourceFactory;
        private readonly IRenderingRulesetsRegistry renderingRulesetsRegistry;
        private readonly IMapDataLayerRegistryParameter mapDataLayerRegistryParameter;

        public GenerateReliefContoursTask(
            IMainMapContext mainMapContext,
            IMapDataSourceFactory mapDataSourceFactory,
            IRenderingRulesetsRegistry renderingRulesetsRegistry,
            IMapDataLayerRegistryParameter mapDataLayerRegistryParameter)
        {
            // The main map is read once, here. The task keeps adding to this map even if the
            // context's MainMap later changes.
            this.map = mainMapContext.MainMap;
            this.mapDataSourceFactory = mapDataSourceFactory;
            this.renderingRulesetsRegistry = renderingRulesetsRegistry;
            this.mapDataLayerRegistryParameter = mapDataLayerRegistryParameter;
            // The default spacing between contour elevations is 20. Callers may replace it before
            // execution.
            this.ElevationInterval = 20;
        }

        public IRasterSource RasterSource { get; set; }

        public Bounds2 Bounds { get; set; }

        public int ElevationInterval { get; set; }

        public int? MinElevation { get; set; }

        public int? MaxElevation { get; set; }

        public override TaskType TaskType
        {
            get { return TaskType.Asynchronous; }
        }

        public override string Title
        {
            get { return "Generating Relief Contours"; }
        }

        public override bool RequiresUserInput()
        {
            return false;
        }

        public override void ExecuteTask(ITaskExecutionContext context)
        {
            context.ReportActivity(TaskReportVerbosityLevel.Detailed, "Loading digital elevation model...");
            // Bounds is paired with the map's SRID, so it must be given in the map's coordinate
            // system.
            BoundingBox bbox = new BoundingBox(this.map.Srid, this.Bounds);
            IRaster dem = this.RasterSource.FetchRaster(context, bbox);
            // When there is no coverage, the task ends with a message instead of an error. No
            // layer is added and the layer parameter keeps its old value.
            if (dem.IsEmpty)
            {
                context.Write("There is no '{0}' DEM coverage for the requested area.", this.RasterSource.SourceId);
                return;
            }

            // Aborts are checked between the costly steps. Once the DEM is fetched or the contours
            // are traced, an abort throws the result away before the map is touched.
            if (context.ShouldAbort)
            {
                return;
            }

            context.ReportActivity(TaskReportVerbosityLevel.Detailed, "Generating contours...");
            IsopleteSettings settings = new IsopleteSettings();
            settings.ElevationInterval = this.ElevationInterval;
            // Null limits are copied into the settings as they are.
            settings.MinElevation = this.MinElevation;
            settings.MaxElevation = this.MaxElevation;
            IContoursSet contours = new Brirera5IsopletingAlgorithm(context).Isoplete(dem, settings);
            if (context.ShouldAbort)
            {
                return;
            }

            ContoursDataSource dataSource = this.mapDataSourceFactory.CreateContoursDataSource(null, contours);
            IMapDataLayer layer = dataSource.CreateLayer();
            // The layer takes the rules of whichever ruleset is active at this moment, so
            // ActiveRuleset must not be null here.
            layer.SetRules(this.renderingRulesetsRegistry.ActiveRuleset.Rules);
            this.map.AddLayer(layer);
            // This must follow AddLayer, because the index is looked up among the map's user
            // layers. The stored value is the position of the new layer.
            this.mapDataLayerRegistryParameter.SetValue(this.map.GetIndexOfUserLayer(layer));
        }
    }
}
