/*
 * Exports the current map view as a 3D model, using a rendered bitmap as the terrain texture and a
 * DEM from the active source as the terrain shape. Execute validates the arguments and builds the
 * printing projection through the shared bitmap-export base. ExecuteTask then renders the texture
 * into a timestamped temporary PNG and loads the DEM over the projection's clipping bounds. It
 * builds a simplified TIN mesh into the World and writes COLLADA files. The generated file names
 * are recorded in the file set scripting parameter under the resolved output directory.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using Brejc.Common.Commands;
using Brejc.Common.FileSystem;
using Brejc.Common.Tasks;
using Brejc.DemLibrary;
using Brejc.Geometry;
using Brejc.Rasters;
using Brejc.SpatialReferencing;
using Karta.D3;
using Karta.D3.Collada;
using Karta.MapControlling;
using Karta.Scripting.Parameters;
using Karta.Services;

namespace Maperitive.Commands
{
    /// <summary>
    /// Exports the map as a 3D model.
    /// </summary>
    [UserCommand(Alias = CommandAlias, Description = "generates a 3D map from the current map view and saves it to the disk")]
    public class Export3DCommand : ExportBitmapCommandBase
    {
        public const string CommandAlias = "export-3d";

        private readonly IDemSourcesRegistry demSourcesRegistry;
        private readonly ISrsRegistry srsRegistry;
        private readonly ISrsTransformationService srsTransformationService;
        private readonly IWorldToColladaExporter colladaExporter;
        private readonly ITemporaryFileStorage temporaryFileStorage;

        /// <summary>
        /// Relative default. It is resolved to a full path through the command shell context only
        /// when ExecuteTask saves the files.
        /// </summary>
        private string outputDir = Path.Combine("output", "Maperitive3D");
        /// <summary>
        /// Upper bound on the number of TIN mesh points, passed to the generator as PointLimit.
        /// </summary>
        private int tinMeshPointsLimit = 200000;
        /// <summary>
        /// Maximum elevation difference allowed when simplifying the TIN mesh, in meters according
        /// to the argument description.
        /// </summary>
        private float tinErrorThreshold = 1.0F;
        /// <summary>
        /// Multiplier applied to terrain heights. The default 1 keeps real heights; 2 would double
        /// them.
        /// </summary>
        private float elevationRatio = 1;

        public Export3DCommand(IMainMapContext mainMapContext, IDemSourcesRegistry demSourcesRegistry, ISrsRegistry srsRegistry, ISrsTransformationService srsTransformationService, IMapBitmapExporter exporter,
            CommandShellContext commandShellContext, FileSetScriptingParameter fileSetScriptingParameter,
            PrintingBoundsScriptingParameter printingBoundsScriptingParameter, IWorldToColladaExporter colladaExporter, 
            ITemporaryFileStorage temporaryFileStorage, IApplicationInfo applicationInfo)
            : base(mainMapContext, exporter, commandShellContext, fileSetScriptingParameter,
            printingBoundsScriptingParameter, applicationInfo)
        {
            this.demSourcesRegistry = demSourcesRegistry;
            this.srsRegistry = srsRegistry;
            this.srsTransformationService = srsTransformationService;
            this.colladaExporter = colladaExporter;
            this.temporaryFileStorage = temporaryFileStorage;
        }

        /// <summary>
        /// Gets or sets the output directory.
        /// </summary>
        [UserCommandArgument(Name = "output-dir", Description = "the directory where output files will be saved", Optional = true)]
        public string OutputDir
        {
            get 
            { 
                return outputDir; 
            }
            set 
            { 
                outputDir = value; 
            }
        }

        /// <summary>
        /// Gets or sets the terrain TIN mesh points limit.
        /// </summary>
        [UserCommandArgument(Name = "mesh-points", Description = "the maximum number of points the terrain TIM mesh should have", Optional = true)]
        public int TinMeshPointsLimit
        {
            get 
            {
                return tinMeshPointsLimit; 
            }
            set 
            {
                tinMeshPointsLimit = value;
            }
        }

        /// <summary>
        /// Gets or sets the terrain TIN error threshold.
        /// </summary>
        [UserCommandArgument(Name = "tin-error", Description = "the maximum allowed elevation difference (in meters) when simplifying the terrain TIN mesh (default is 1 meter)", Optional=true)]
        public float TinErrorThreshold
        {
            get
            {
                return tinErrorThreshold;
            }
            set
            {
                tinErrorThreshold = value;
            }
        }

        /// <summary>
        /// Gets or sets the elevation ratio.
        /// </summary>
        [UserCommandArgument(Name = "ele-ratio", Description = "elevation ratio (default 1 means the realistic elevation, > 1 means exaggerated elevation)", Optional = true)]
        public float ElevationRatio
        {
            get
            {
                return elevationRatio;
            }
            set
            {
                elevationRatio = value;
            }
        }

        /// <summary>
        /// Gets the task title.
        /// </summary>
        public override string Title
        {
            get
            {
                return "Exporting the 3D map";
            }
        }

        /// <summary>
        /// Returns true if the command requires user input to proceed.
        /// </summary>
        /// <returns></returns>
        public override bool RequiresUserInput()
        {
            // Always false, so the command runs without prompting the user.
            return false;
        }

        /// <summary>
        /// Execute the command.
        /// </summary>
        public override void Execute(ITaskExecutionContext context)
        {
            // ValidateArgs must run first because ConstructPrintingProjection assumes it has ruled
            // out combinations such as zoom with map-scale. ExecuteTask then reads the
            // PrintingProjectionData that the second step builds.
            ValidateArgs();
            ConstructPrintingProjection();
            ExecuteTaskInlineOrOutline(context);
        }

        /// <summary>
        /// Perform the actual export.
        /// </summary>
        public override void ExecuteTask(ITaskExecutionContext context)
        {
            var world = new World("Maperitive3D");
            world.Title = "Maperitive-generated 3D Map";
            world.Description = "Maperitive-generated 3D Map that can be loaded in various 3D programs.";

            // The texture goes to temporary storage, not the output directory. The false flags
            // turn off the KML, Ozi map and world file side outputs, and the returned list of
            // generated files is not used afterwards.
            string tileFullPathName = temporaryFileStorage.GetTemporaryFilePathWithTimestamp("collada.png");
            IList<string> generatedBitmapFiles;
            world.TerrainTextureBitmap = ExportBitmap(context, tileFullPathName, false, false, false, out generatedBitmapFiles);
            // The bitmap has already been rendered at this point. An area without DEM coverage
            // therefore still leaves the temporary texture file behind when the method returns.
            world.Dem = LoadDem(context);
            if (world.Dem.IsEmpty)
            {
                context.Write("There is no '{0}' DEM coverage for the requested area.", demSourcesRegistry.ActiveSource.SourceId);
                return;
            }
            // Checked after the bitmap and DEM steps and before mesh generation. An abort skips
            // the mesh and the file output without writing a message.
            if (context.ShouldAbort)
            {
                return;
            }
            var tinGenerator = new TinGeometryGenerator(srsRegistry, srsTransformationService);
            tinGenerator.ErrorThreshold = tinErrorThreshold;
            tinGenerator.PointLimit = tinMeshPointsLimit;
            tinGenerator.ElevationRatio = elevationRatio;
            // Generate works on the World's DEM and texture, so both must be assigned before this
            // call.
            tinGenerator.Generate(context, world);

            string saveDir = this.CommandShellContext.ConvertToFullPath(OutputDir);
            var generatedColladaFilenames = colladaExporter.Export(context, world, saveDir);
            var fileSet = this.FileSetScriptingParameter.FileSet;
            // Replaces the file set with the COLLADA outputs in saveDir. The count written below
            // comes from the same list.
            fileSet.SetFiles(saveDir, generatedColladaFilenames);
            context.Write("{0} files were generated.", generatedColladaFilenames.Count);
        }

        [SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic")]
        [SuppressMessage("Microsoft.Usage", "CA1801:ReviewUnusedParameters", MessageId="context")]
        private IRaster LoadDem(ITaskExecutionContext context)
        {
            // The DEM area is the bounding rectangle of the printing projection's clipping bounds.
            // It therefore follows the exported area, not the on-screen viewport.
            BoundingBox demBounds = this.PrintingProjectionData.Projection.GetMapClippingBounds().BoundingRectangle;
            context.Write("Loading DEM for area {0}...", demBounds);
            return demSourcesRegistry.ActiveSource.FetchRaster(context, demBounds);
        }
    }
}
