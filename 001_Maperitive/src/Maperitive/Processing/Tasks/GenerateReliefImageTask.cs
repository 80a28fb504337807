/*
 * Builds a relief image for the requested bounds from an elevation raster and adds it to the main
 * map as an image layer. GenerateReliefImage fetches the raster in the map's SRID. It chooses
 * hillshading or elevation coloring by the runtime type of the injected pixel shader. It then
 * saves the bitmap to a timestamped temporary PNG and wraps it as an ImageLayer. ExecuteTask adds
 * that layer only when one was produced and no abort was requested, then records the layer's index
 * in the registry parameter.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using Brejc.Common.Misc;
using Brejc.Common.Tasks;
using Brejc.DemLibrary.Algorithms;
using Brejc.DemLibrary.Algorithms.Hillshading;
using Brejc.DemLibrary.Shading;
using Karta.Scripting.Parameters;
using Brejc.Rasters;
using Brejc.Geometry;
using Karta.MapControlling;
using Karta.DataSources;
using Karta;
using Brejc.Common.FileSystem;
using TreasureChest;

namespace Maperitive.Processing.Tasks
{
    public class GenerateReliefImageTask : KartaTaskBase
    {
        private readonly IMap map;
        private readonly IHillshader hillshader;
        private readonly IElevationColorer elevationColorer;
        private readonly ITimeService timeService;
        private readonly IMapDataLayerRegistryParameter mapDataLayerRegistryParameter;
        private readonly ITemporaryFileStorage temporaryFileStorage;
        private readonly IMapDataSourceFactory mapDataSourceFactory;
        private readonly IReliefPixelShader reliefPixelShader;
        /// <summary>
        /// Passed unchanged to both the hillshader and the elevation colorer. Defaults to 1.
        /// </summary>
        private double sampleRate = 1;
        private ShadingParameters shadingParameters = new ShadingParameters();

        public GenerateReliefImageTask(IHillshader hillshader, IElevationColorer elevationColorer,
            IReliefPixelShader reliefPixelShader,
            IMainMapContext mainMapContext, ITimeService timeService, IMapDataLayerRegistryParameter mapDataLayerRegistryParameter,
            ITemporaryFileStorage temporaryFileStorage, IMapDataSourceFactory mapDataSourceFactory)
        {
            this.hillshader = hillshader;
            this.elevationColorer = elevationColorer;
            this.reliefPixelShader = reliefPixelShader;
            this.map = mainMapContext.MainMap;
            this.timeService = timeService;
            this.mapDataLayerRegistryParameter = mapDataLayerRegistryParameter;
            this.temporaryFileStorage = temporaryFileStorage;
            this.mapDataSourceFactory = mapDataSourceFactory;
        }

        public override TaskType TaskType
        {
            get
            {
                return TaskType.Asynchronous;
            }
        }

        public override string Title
        {
            get
            {
                return "Generating Relief Bitmap";
            }
        }

        public IRasterSource RasterSource { get; set; }
        public Bounds2 Bounds { get; set; }
        public double SampleRate { get { return this.sampleRate; } set { this.sampleRate = value; } }
        /// <summary>
        /// Used only on the hillshading path. The elevation colorer is not given these parameters.
        /// </summary>
        public ShadingParameters ShadingParameters { get { return this.shadingParameters; } set { this.shadingParameters = value; } }

        public override bool RequiresUserInput()
        {
            return false;
        }

        /// <summary>
        /// RasterSource must be set before execution. If it is null, GenerateReliefImage fails with
        /// NullReferenceException.
        /// </summary>
        public override void ExecuteTask(ITaskExecutionContext context)
        {
            context.ReportActivity(TaskReportVerbosityLevel.Detailed, "Starting generating the relief image...");

            var layer = this.GenerateReliefImage(context);

            // Abort is checked again here because it can be requested while the bitmap is being
            // generated and saved. In that case the saved image file stays on disk but no layer is
            // added.
            if (layer != null && !context.ShouldAbort)
            {
                this.map.AddLayer(layer);

                int layerIndex = this.map.GetIndexOfUserLayer(layer);
                this.mapDataLayerRegistryParameter.SetValue(layerIndex);
            }
        }

        protected string GenerateFileName(string fileNamePrefix, string extension)
        {
            // Builds the prefix, an underscore, the date as yyyyMMdd, an underscore, the 24-hour
            // time as HHmmss, then the extension. Invariant culture keeps the digits independent
            // of locale. For prefix relief and extension .png the result has the form
            // relief_yyyyMMdd_HHmmss.png.
            return string.Format(CultureInfo.InvariantCulture, "{0}_{1:yyyy}{1:MM}{1:dd}_{1:HH}{1:mm}{1:ss}{2}", fileNamePrefix, this.timeService.CurrentTime, extension);
        }

        private ImageLayer GenerateReliefImage(ITaskExecutionContext context)
        {
            context.ReportActivity(TaskReportVerbosityLevel.Detailed, "Loading digital elevation model...");
           
            // Bounds is read as coordinates in the map's SRID, so the raster request covers that
            // map-space area.
            BoundingBox bbox = new BoundingBox(this.map.Srid, this.Bounds);
            var raster = this.RasterSource.FetchRaster(context, bbox);

            // An empty raster is reported to the user and yields null, which ExecuteTask treats as
            // nothing to add.
            if (raster.IsEmpty)
            {
                context.Write("There is no '{0}' DEM coverage for the requested area.", this.RasterSource.SourceId);
                return null;
            }

            if (context.ShouldAbort)
            {
                return null;
            }

            context.ReportActivity(TaskReportVerbosityLevel.Detailed, "Generating relief image...");

            IBitmapRaster reliefBitmap;
            bool drawInBackground;
            // The shader's runtime type picks the algorithm. A shader that implements both
            // interfaces takes the hillshading branch because that branch is tested first.
            if (this.reliefPixelShader is IShadingMethod)
            {
                reliefBitmap = this.hillshader.GenerateShadedReliefImage(raster, bbox, this.map.MapProjection.MapSrid, this.sampleRate, this.reliefPixelShader as IShadingMethod, this.ShadingParameters);
                drawInBackground = false;
            }
            else if (this.reliefPixelShader is IElevationColoringMethod)
            {
                reliefBitmap = this.elevationColorer.GenerateElevationColoringImage(raster, bbox, this.map.MapProjection.MapSrid, this.sampleRate, this.reliefPixelShader as IElevationColoringMethod);
                // Elevation coloring is flagged DrawInBackground, while hillshaded relief is not.
                drawInBackground = true;
            }
            else
            {
                // Any other shader type is rejected with InvalidOperationException.
                throw new InvalidOperationException();
            }

            // The storage fills the {0} placeholder with a timestamp, so repeated runs write to
            // separate files.
            string tempFileName = this.temporaryFileStorage.GetTemporaryFilePathWithTimestamp("relief_{0}.png");

            var ids = this.mapDataSourceFactory.CreateImageMapDataSource(reliefBitmap);
            // The bitmap is written to disk before the layer is created, with an empty list as
            // Save's second argument.
            ids.Save(tempFileName, new List<string>());
            // The cast requires the image data source to create an ImageLayer. Any other layer
            // type throws InvalidCastException.
            var layer = (ImageLayer)ids.CreateLayer();
            layer.DrawInBackground = drawInBackground;
            return layer;
        }
    }
}
