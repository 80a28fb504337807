/*
 * Defines shell commands that work on the main map: exporting OSM data inside given bounds,
 * downloading a file from a URL, clearing search results and the web tile cache, exporting a
 * bitmap, and opening the active ruleset in an editor. Long-running commands derive from
 * CommandTaskBase. Their Execute method checks and resolves inputs into fields. It then calls
 * ExecuteTaskInlineOrOutline, which either passes the command to an asynchronous executor or runs
 * ExecuteTask directly and then AfterSuccess or AfterFailure. Commands that write files record the
 * resulting paths in the shared FileSetScriptingParameter.
 */
using System;
using System.IO;
using System.Reflection;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Printing;
using System.Collections.Generic;
using log4net;
using Karta;
using Karta.DataSources;
using Karta.DataSources.WebMaps;
using Karta.MapControlling;
using Karta.Scripting.Parameters;
using Karta.Services;

using Brejc.Common;
using Brejc.Common.Tasks;
using Brejc.Common.Web;
using Brejc.Common.Commands;
using Brejc.Common.FileSystem;
using Brejc.Common.Misc;
using Brejc.Geometry;
using Brejc.OsmLibrary;
using Brejc.OsmLibrary.OsmProcessing;
using Brejc.Rasters;
using Maperitive.Services;

namespace Maperitive.Commands
{
	/// <summary>
	/// Takes the in-memory data of one OSM file layer, keeps only what lies inside Bounds, and
	/// saves it to a file. Execute chooses the layer and ExecuteTask runs the processing, possibly
	/// later through an asynchronous executor, so the chosen layer is kept in osmLayer between the
	/// two calls.
	/// </summary>
	[UserCommand(Alias=CommandAlias, Description="exports the current map view to an OSM file (just the OSM data)")]
	public class ExportOsmCommand : CommandTaskBase
	{
		public const string CommandAlias = "export-osm";

		private string fileName;
		/// <summary>
		/// When null, the first OsmFileLayer found on the map is used; otherwise the user layer at
		/// this index is used.
		/// </summary>
		private int? sourceIndex;
		private IGeometryBounds bounds;

		private IMap map;
		private OsmFileLayer osmLayer;
		private CommandShellContext commandShellContext;
		private IOsmDataProcessorFactory osmDataProcessorFactory;
		private FileSetScriptingParameter fileSetScriptingParameter;

		public ExportOsmCommand(IMainMapContext mainMapContext,
		                        CommandShellContext commandShellContext,
		                        IOsmDataProcessorFactory osmDataProcessorFactory,
		                        FileSetScriptingParameter fileSetScriptingParameter)
		{
			this.map = mainMapContext.MainMap;
			this.commandShellContext = commandShellContext;
			this.osmDataProcessorFactory = osmDataProcessorFactory;
			this.fileSetScriptingParameter = fileSetScriptingParameter;
		}

		public override string Title
		{
			get { return "Exporting OSM Data"; }
		}

		[UserCommandArgument(Name = "file", Description = "file name", Default = true)]
		public string FileName
		{
			get { return fileName; }
			set { fileName = value; }
		}

		[UserCommandArgument(Name = "index", Description = "source index")]
		public int? SourceIndex
		{
			get { return sourceIndex; }
			set { sourceIndex = value; }
		}

		[UserCommandArgument]
		public IGeometryBounds Bounds
		{
			get { return bounds; }
			set { bounds = value; }
		}

		public override bool RequiresUserInput()
		{
			return false;
		}

		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1800:DoNotCastUnnecessarily")]
		public override void Execute(ITaskExecutionContext context)
		{
			// Bounds is required and is checked before any layer lookup; the exception carries no
			// message.
			if (Bounds == null) {
				throw new InvalidOperationException();
			}
			if (!sourceIndex.HasValue) {
				IMapDataLayer osmDataLayer = map.FindLayer(l => l is OsmFileLayer);
				if (osmDataLayer == null) {
					throw new CommandExecutionException("No OSM file to export data from");
				}
				this.osmLayer = (OsmFileLayer)osmDataLayer;
			}
			else {
				// GetUserLayerByIndex signals an unknown index with KeyNotFoundException, which is
				// turned into a command error that names the index. A layer that exists but is not
				// an OSM file gets its own error.
				try {
					IMapDataLayer osmDataLayer = map.GetUserLayerByIndex(sourceIndex.Value);
					if (!(osmDataLayer is OsmFileLayer)) {
						throw new CommandExecutionException("The map source is not an OSM file");
					}
					this.osmLayer = (OsmFileLayer)osmDataLayer;
				}
				catch (KeyNotFoundException) {
					throw new CommandExecutionException("There is no map source with an index {0}", sourceIndex);
				}
			}
			ExecuteTaskInlineOrOutline(context);
		}

		public override void ExecuteTask(ITaskExecutionContext context)
		{
			// The bounds extraction processor takes an array, so the single Bounds value is
			// wrapped in one.
			IGeometryBounds[] boundsToProcess = new[] { Bounds };

			IInMemoryOsmDataSource processedSource = osmLayer.OsmData;
			// Overwrites the field with the full path, so AfterSuccess records and reports the
			// same absolute path that was written.
			fileName = this.commandShellContext.ConvertToFullPath(fileName);
			using (OsmProcessingChain processingChain = new OsmProcessingChain(osmDataProcessorFactory))
			{
				// Processors run in the order added: load from memory, cut to bounds, then save.
				// The chain is disposed by the using block after Run returns.
				processingChain
					.AddProcessor(osmDataProcessorFactory.GetLoadFromMemoryOsmDataProcessor<LoadFromMemoryOsmDataProcessor>(processedSource))
					.AddProcessor(osmDataProcessorFactory.GetExtractBoundsOsmDataProcessor<ExtractBoundsOsmDataProcessor>(boundsToProcess))
					.AddProcessor(osmDataProcessorFactory.GetSaveOsmDataProcessor<SaveOsmDataProcessor>(new[] { fileName }));
				processingChain.Run();
			}
		}

		public override void AfterSuccess(ITaskExecutionContext context, bool runningInsideScript)
		{
			this.fileSetScriptingParameter.FileSet.SetFile(fileName);
			context.Write("Exported OSM data to {0}", fileName);
			base.AfterSuccess(context, runningInsideScript);
		}
	}

	/// <summary>
	/// Downloads the resource at Url into a local file, streaming it to disk and reporting
	/// progress. The byte count gathered during the download is reported in AfterSuccess.
	/// </summary>
	[UserCommand(HelpLink = "DownloadFile", Alias = CommandAlias, Description = "downloads a file from Web")]
	public class DownloadFileCommand : CommandTaskBase
	{
		public const string CommandAlias = "download-file";

		private Uri url;
		private string fileName;
		/// <summary>
		/// One minute unless the optional timeout argument sets another value; it is passed to the
		/// web client's DownloadData.
		/// </summary>
		private TimeSpan downloadTimeout = TimeSpan.FromMinutes(1);
		/// <summary>
		/// Written by DownloadDataAction and read by AfterSuccess for the final size message.
		/// </summary>
		private long totalBytesRead;
		private CommandShellContext commandShellContext;
		private IWebClientFactory webClientFactory;
		private IFileSystem fileSystem;
		private ITimeService timeService;
		private FileSetScriptingParameter fileSetScriptingParameter;

		public DownloadFileCommand(CommandShellContext commandShellContext,
			IWebClientFactory webClientFactory, 
			IFileSystem fileSystem,
			ITimeService timeService,
			FileSetScriptingParameter fileSetScriptingParameter)
		{
			this.commandShellContext = commandShellContext;
			this.webClientFactory = webClientFactory;
			this.fileSystem = fileSystem;
			this.timeService = timeService;
			this.fileSetScriptingParameter = fileSetScriptingParameter;
		}

		public override string Title
		{
			get { return "Downloading File"; }
		}

		[UserCommandArgument(Name = "timeout", Description = "download timeout", Optional = true)]
		public TimeSpan DownloadTimeout
		{
			get { return downloadTimeout; }
			set { downloadTimeout = value; }
		}
		
		[UserCommandArgument(Name = "url", Description = "source file URL")]
		public Uri Url
		{
			get { return url; }
			set { url = value; }
		}
		
		[UserCommandArgument(Name = "file", Description = "output file name", Optional = true)]
		public string FileName
		{
			get { return fileName; }
			set { fileName = value; }
		}
		
		public override bool RequiresUserInput()
		{
			return false;
		}

		public override void Execute(ITaskExecutionContext context)
		{
			// Without a file argument the name comes from the last segment of the URL path; for
			// example, a URL path ending in /data/city.osm gives city.osm. Either way it is then
			// made a full path. Execute must therefore run before ExecuteTask.
			if (fileName == null)
			{
				fileName = Path.GetFileName(url.LocalPath);
			}
			fileName = this.commandShellContext.ConvertToFullPath(fileName);

			ExecuteTaskInlineOrOutline(context);
		}

		public override void ExecuteTask(ITaskExecutionContext context)
		{
			context.Write("Downloading file '{0}' to local path '{1}'...", url, fileName);
			
			// The client comes from the factory and is wrapped in a FactoryLease together with
			// that factory. The lease is disposed when the block ends, after DownloadData returns.
			using (var lease = new FactoryLease<IWebClient>(webClientFactory.CreateWebClient(), webClientFactory))
			{
				// DownloadData hands the response stream to the callback, which does all the
				// reading and writing.
				lease.Obj.DownloadData(url, downloadTimeout, x => DownloadDataAction(x, context));
			}
		}

		public override void AfterSuccess(ITaskExecutionContext context, bool runningInsideScript)
		{
			this.fileSetScriptingParameter.FileSet.SetFile(this.fileName);
			context.Write("Downloaded {0}", FormattingUtils.FormatByteSizeToString(totalBytesRead, System.Globalization.CultureInfo.InvariantCulture));
			base.AfterSuccess(context, runningInsideScript);
		}
		
		private void DownloadDataAction(Stream stream, ITaskExecutionContext context)
		{
			const int bufferSize = 1024 * 1024;

			// Returning here, before the file is opened, means no output file is created when the
			// task is already aborted.
			if (context.ShouldAbort) {
				return;
			}
			
			byte[] data = new byte[bufferSize];
			// The count is reset so it reflects only this stream, even if the callback runs more
			// than once.
			this.totalBytesRead = 0;
			DateTime timeOfLastUpdate = timeService.CurrentTime;
			
			using (var fs = this.fileSystem.OpenFileToWrite(fileName)) {
				while (true) {
					int read = stream.Read(data, 0, bufferSize);
					// A read of zero bytes marks the end of the stream.
					if (read == 0) {
						break;
					}
					fs.Write(data, 0, read);
					totalBytesRead += read;
					// Abort is checked after each chunk is written, so an aborted download leaves
					// a partial file holding the bytes read so far.
					if (context.ShouldAbort) {
						break;
					}
					// Progress is reported at most once per 10 seconds of timeService time. For
					// example, chunks finishing at 3 s and 8 s stay silent; a chunk finishing at
					// 10.4 s reports and restarts the interval from that moment.
					TimeSpan elapsed = timeService.CurrentTime - timeOfLastUpdate;
					if (elapsed.TotalSeconds >= 10) {
						context.Write("Downloaded {0} so far...", FormattingUtils.FormatByteSizeToString(totalBytesRead, System.Globalization.CultureInfo.InvariantCulture));
						timeOfLastUpdate = timeService.CurrentTime;
					}
				}
			}
		}
	}

	/// <summary>
	/// Clears the stored feature query results and the highlighted feature on the first highlight
	/// layer found; with no highlight layer only the results are cleared.
	/// </summary>
	[UserCommand(Alias = CommandAlias, Description = "clears the search results")]
	public class ClearResultsCommand : UserCommandBase
	{
		public const string CommandAlias = "clear-results";
		
		private IMap map;
		private MappingShellContext mappingShellContext;
		
		public ClearResultsCommand(IMainMapContext mainMapContext, MappingShellContext mappingShellContext)
		{
			map = mainMapContext.MainMap;
			this.mappingShellContext = mappingShellContext;
		}

		public override void Execute(ITaskExecutionContext context)
		{
			mappingShellContext.FeatureQueryResults = null;
			IMapDataLayer highlightLayer = map.FindLayer(x => x is HighlightLayer);
			if (highlightLayer != null)
			{
				((HighlightLayer)highlightLayer).HighlightedFeature = null;
			}
		}
	}
	
	/// <summary>
	/// Clears application caches chosen by arguments; at present only the web map tile disk cache
	/// can be chosen.
	/// </summary>
	[UserCommand(Alias = CommandAlias, Description = "clears the application cache")]
	public class ClearCacheCommand : UserCommandBase
	{
		public const string CommandAlias = "clear-cache";
		
		private IMap map;
		private IMapDisplay mapDisplay;
		private IWebMapTilesDiskCache webMapTilesDiskCache;
		private bool webMap;

		public ClearCacheCommand(IMainMapContext mainMapContext,
			                     IMapDisplay mapDisplay,
			                     IWebMapTilesDiskCache webMapTilesDiskCache)
		{
			this.map = mainMapContext.MainMap;
			this.mapDisplay = mapDisplay;
			this.webMapTilesDiskCache = webMapTilesDiskCache;
		}

		[UserCommandArgument(Name = "webmap", Description = "clear cached web map tiles", Optional = true)]
		public bool WebMap
		{
			get { return webMap; }
			set { webMap = value; }
		}

		public override void Execute(ITaskExecutionContext context)
		{
			// Tracks whether any argument selected a cache, so that calling the command with no
			// option is an error rather than a silent no-op.
			bool executedAction = false;

			if (webMap)
			{
				context.Write("Clearing web map disk cache...");
				try
				{
					webMapTilesDiskCache.ClearWholeCache();
				}
				catch (IOException ex)
				{
					context.LogWarn("There were some problems with clearing web tiles cache: {0}", ex.Message);
				}
				if (map.HasWebLayers(true))
				{
					// reload (redraw) current tiles
					mapDisplay.RefreshDisplay();
				}
				executedAction = true;
			}

			if (!executedAction)
			{
				throw new CommandExecutionException("Please specify what parts of the application cache you want to clear");
			}
		}
	}
	
	/// <summary>
	/// Exports the current map view to a bitmap file and can also write KML, OziExplorer MAP and
	/// world files. The export itself is done by ExportBitmapCommandBase.
	/// </summary>
	[UserCommand(HelpLink = "ExportBitmap", Alias=CommandAlias, Description="exports the current map view to a bitmap file")]
	public class ExportBitmapCommand : ExportBitmapCommandBase
	{
		public const string CommandAlias = "export-bitmap";
		
		public ExportBitmapCommand(IMainMapContext mainMapContext,
		                           IMapBitmapExporter exporter,
		                           CommandShellContext commandShellContext,
		                           FileSetScriptingParameter fileSetScriptingParameter,
		                           PrintingBoundsScriptingParameter printingBoundsScriptingParameter,
		                           IApplicationInfo applicationInfo) 
			: base(mainMapContext, exporter, commandShellContext, fileSetScriptingParameter, printingBoundsScriptingParameter, applicationInfo)
		{
		}

		[UserCommandArgument(Name = "file", Description = "bitmap file name", Optional = true, Default=true)]
		public string BitmapFileName { get; set; } = Path.Combine("output", "output.png");

		[UserCommandArgument(Description="generate KML file? (it is not generated by default)", Optional=true)]
		public bool Kml { get; set; }

		[UserCommandArgument(Description="generate OziExplorer MAP file? (it is not generated by default)", Optional=true)]
		public bool Ozi { get; set; }

		[UserCommandArgument(Name = "world-file", Description = "generate world file? (it is not generated by default)", Optional = true)]
		public bool GenerateWorldFile { get; set; }

		public override string Title
		{
			get { return "Exporting Bitmap"; }
		}
		
		public override bool RequiresUserInput()
		{
			return false;
		}

		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA1806:DoNotIgnoreMethodResults", MessageId = "Karta.MapProjections.MapNavigator")]
		public override void Execute(ITaskExecutionContext context)
		{
			// Arguments are validated and the printing projection is built synchronously, before
			// the export task is started.
			ValidateArgs();
			ConstructPrintingProjection();
			ExecuteTaskInlineOrOutline(context);
		}

		public override void ExecuteTask(ITaskExecutionContext context)
		{
			var filePath = this.CommandShellContext.ConvertToFullPath(BitmapFileName);
			IBitmapRaster image;
			IList<string> additionalGeneratedFiles;
			// ExportBitmap returns the raster and, through additionalGeneratedFiles, the extra
			// files requested by the Kml, Ozi and GenerateWorldFile flags.
			image = ExportBitmap(context,
			                     filePath,
			                     Kml, Ozi, GenerateWorldFile,
			                     out additionalGeneratedFiles);
			try
			{
				// The image's directory and the extra files are recorded. The finally block
				// disposes the image even if recording them throws.
				this.FileSetScriptingParameter.FileSet.SetFiles(Path.GetDirectoryName(image.FileName), additionalGeneratedFiles);
			}
			finally
			{
				if (image != null)
				{
					image.Dispose();
				}
			}
		}
		
		protected override void ValidateArgs()
		{
			base.ValidateArgs();
			// Any depth other than 32 requires a .png extension, compared case-insensitively:
			// ColorDepth 8 with map.PNG passes, while ColorDepth 8 with map.jpg throws.
			if (this.ColorDepth != 32 && String.Compare(Path.GetExtension(this.BitmapFileName), ".png", StringComparison.OrdinalIgnoreCase) != 0) {
				throw new CommandExecutionException("8-bit color depth is only supported for PNGs.");
			}
		}
	}

	/// <summary>
	/// Base class for user commands.
	/// </summary>
	public abstract class CommandTaskBase : UserCommandBase, ITask
	{
		public abstract string Title { get; }
		
		public abstract bool RequiresUserInput();
		
		public abstract void ExecuteTask(ITaskExecutionContext context);
		
		/// <summary>
		/// Every command derived from this class is reported as a long-running task.
		/// </summary>
		public TaskType TaskType
		{
			get { return TaskType.LongRunning; }
		}
		
		/// <summary>
		/// Derived classes call this last, after writing their own result messages. DONE is shown
		/// only when the command is not running inside a script.
		/// </summary>
		public virtual void AfterSuccess(ITaskExecutionContext context, bool runningInsideScript)
		{
			if (!runningInsideScript)
			{
				context.ReportActivity(TaskReportVerbosityLevel.HighlightedInfo, "DONE");
			}
		}
		
		public virtual void AfterFailure(ITaskExecutionContext context)
		{
			
		}

		public virtual void AfterAbortion(ITaskExecutionContext context)
		{
			context.ReportActivity(TaskReportVerbosityLevel.Error, "ABORTED");
		}
		
		/// <summary>
		/// Unless synchronous execution is forced, the command is handed to the asynchronous
		/// executor and this method returns at once. In the synchronous path an exception is
		/// logged, AfterFailure runs, and the exception is rethrown with its original stack.
		/// AfterSuccess runs only if ExecuteTask returned normally, and always with
		/// runningInsideScript set to false.
		/// </summary>
		protected void ExecuteTaskInlineOrOutline(ITaskExecutionContext context)
		{
			if (!context.ForceSynchronousExecution)
			{
				context.GetAsynchronousTaskExecutor().BeginTask(this);
			}
			else
			{
				try
				{
					this.ExecuteTask(context);
				}
				catch (Exception ex)
				{
					log.Warn("ExecuteTask failed", ex);
					AfterFailure(context);
					throw;
				}
				AfterSuccess(context, false);
			}
		}

		private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
	}

	/// <summary>
	/// Opens the file behind the active rendering ruleset through the program runner.
	/// </summary>
	[UserCommand(Alias = CommandAlias, Description = "opens the active ruleset in a text editor")]
	public class EditRulesCommand : UserCommandBase
	{
		public const string CommandAlias = "edit-rules";
		
		private IRenderingRulesetsRegistry rulesetsRegistry;
		private IProgramRunner programRunner;
		
		public EditRulesCommand(IRenderingRulesetsRegistry rulesetsRegistry, IProgramRunner programRunner)
		{
			this.rulesetsRegistry = rulesetsRegistry;
			this.programRunner = programRunner;
		}

		public override void Execute(ITaskExecutionContext context)
		{
			try
			{
				// A ProgramRunnerException is not rethrown; it is logged as an error using the
				// message of its inner exception.
				programRunner.Launch(this.rulesetsRegistry.ActiveRuleset.Location);
			}
			catch (ProgramRunnerException ex)
			{
				context.LogError("Could not open the text editor: {0}", ex.InnerException.Message);
			}
		}
	}
}
