/*
 * Loads a map data source from a file and adds it to the main map as a new layer drawn with the
 * active ruleset. Execute checks preconditions and picks a loader, ExecuteTask performs the load,
 * and AfterSuccess builds the layer, records its index and zooms to the source's extent. The steps
 * hand their state over through the fullPath, fileLoader and source fields, so they depend on
 * running in that order on the same instance.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Brejc.Common.Commands;
using Brejc.Common.FileSystem;
using Brejc.Common.Tasks;
using Brejc.Geometry;
using Brejc.SpatialReferencing;
using Karta;
using Karta.MapControlling;
using Karta.Scripting.Parameters;
using log4net;
using Maperitive.Services;
using Maperitive.Services.MapDataSourceLoading;

namespace Maperitive.Commands {
	[UserCommand(Alias = CommandAlias, Description = "loads a map source from a file (OSM, GPX or bitmap file)")]
	public class LoadSourceCommand : CommandTaskBase {
		/// <summary>
		/// Keeps the full exception of a failed load at debug level; the user only sees its
		/// message.
		/// </summary>
		private static readonly ILog log = LogManager.GetLogger( typeof( LoadSourceCommand ) );
		public const string CommandAlias = "load-source";
		private readonly MappingShellContext mappingShellContext;
		private readonly IMapDataSourceFileRecognizer mapDataSourceFileRecognizer;
		private readonly IFileSystem fileSystem;
		private readonly IMapDataLayerRegistryParameter mapDataLayerRegistryParameter;
		private readonly IRenderingRulesetsRegistry renderingRulesetsRegistry;
		
		[SuppressMessage( "Microsoft.Performance", "CA1823:AvoidUnusedPrivateFields" )]
		private readonly FileSetScriptingParameter fileSetScriptingParameter;

		private readonly ISrsTransformationService srsTransformationService;
		private readonly IMap map;
		private readonly CommandShellContext commandShellContext;
		private string fileName;

		/// <summary>
		/// Set by Execute and read by ExecuteTask and AfterSuccess.
		/// </summary>
		private IMapDataSourceFileLoader fileLoader;
		private string fullPath;
		/// <summary>
		/// Set by ExecuteTask; AfterSuccess reads it to build the layer and find the extent.
		/// </summary>
		private IMapDataSource source;

		public LoadSourceCommand( IMainMapContext mainMapContext, CommandShellContext commandShellContext, MappingShellContext mappingShellContext,
			IMapDataSourceFileRecognizer mapDataSourceFileRecognizer, IFileSystem fileSystem, IMapDataLayerRegistryParameter mapDataLayerRegistryParameter,
			IRenderingRulesetsRegistry renderingRulesetsRegistry, FileSetScriptingParameter fileSetScriptingParameter, ISrsTransformationService srsTransformationService ){
			this.map = mainMapContext.MainMap;
			this.commandShellContext = commandShellContext;
			this.mappingShellContext = mappingShellContext;
			this.mapDataSourceFileRecognizer = mapDataSourceFileRecognizer;
			this.fileSystem = fileSystem;
			this.mapDataLayerRegistryParameter = mapDataLayerRegistryParameter;
			this.renderingRulesetsRegistry = renderingRulesetsRegistry;
			this.fileSetScriptingParameter = fileSetScriptingParameter;
			this.srsTransformationService = srsTransformationService;
		}

		[UserCommandArgument(Name = "file", Description = "file name")]
		public string FileName {
			get { return fileName; }
			set { fileName = value; }
		}

		public override string Title {
			get { return "Loading Map Source"; }
		}

		public override bool RequiresUserInput(){
			return false;
		}

		[SuppressMessage( "Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes" )]
		public override void Execute( ITaskExecutionContext context ){
			// Checked first because AfterSuccess applies the active ruleset's rules to the new
			// layer, which needs them loaded.
			AssertThereIsAnActiveRuleset();
			// Relative names are resolved by the command shell context before the existence check.
			fullPath = commandShellContext.ConvertToFullPath( fileName );
			if ( !fileSystem.DoesFileExist( fullPath ) ){
				throw new CommandExecutionException( "The file does not exist" );
			}
			// Null means no loader was found for this file.
			fileLoader = this.mapDataSourceFileRecognizer.RecognizeFile( fullPath );
			if ( fileLoader == null ){
				throw new CommandExecutionException( "The file type could not be recognized" );
			}
			ExecuteTaskInlineOrOutline( context );
		}

		public override void ExecuteTask( ITaskExecutionContext context ){
			// Cleared first so a failed load does not leave a source from an earlier run on this
			// instance.
			this.source = null;
			try {
				this.source = fileLoader.Load( fullPath, context );
			} catch (Exception ex){
				log.DebugFormat( "The source in file '{0}' could not be loaded, reason: {1}", fullPath, ex );
				throw new CommandExecutionException( "The file could not be loaded: {0}", ex.Message );
			}
		}

		public override void AfterSuccess( ITaskExecutionContext context, bool runningInsideScript ){
			// The watcher is taken from the loader before the layer is added and is registered
			// together with it.
			IUpdateWatcher updateWatcher = fileLoader.GetUpdateWatcher( source );
			IMapDataLayer sourceLayer = source.CreateLayer();
			sourceLayer.SetRules( renderingRulesetsRegistry.ActiveRuleset.Rules );
			mappingShellContext.AddMapLayer( sourceLayer, updateWatcher );
			// The layer's position among user layers is stored in the layer registry parameter, so
			// the parameter points at the layer just added.
			int layerIndex = map.GetIndexOfUserLayer( sourceLayer );
			mapDataLayerRegistryParameter.SetValue( layerIndex );
			BoundingBox sourceBbox = source.BoundingBox;
			// A null or unset bounding box leaves the view unchanged.
			if ( sourceBbox != null && sourceBbox.IsSet ){
				// Project bbox to target SRS.
				BoundingBox projectedBbox = srsTransformationService.TransformBbox( sourceBbox, map.Srid );
				this.map.MapProjection.CreateNavigator().ZoomToArea( projectedBbox.Bounds, 1.01f );
			}
			// Base handling runs last, after the layer is in place.
			base.AfterSuccess( context, runningInsideScript );
		}

		private void AssertThereIsAnActiveRuleset(){
			if ( renderingRulesetsRegistry.ActiveRuleset == null || !renderingRulesetsRegistry.ActiveRuleset.AreRulesLoaded ){
				throw new CommandExecutionException( "You have not loaded any rulesets." );
			}
		}
	}
}
