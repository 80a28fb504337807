/*
 * Checks that an active ruleset with rules is loaded, then builds a download task set to the XAPI
 * protocol with the requested bounds and service URL. It hands that task to the context's
 * asynchronous executor rather than running it inline.
 */
using System.Linq;
using Maperitive.Services;
using Maperitive.Processing;
using Maperitive.Processing.Tasks;
using System.Diagnostics.CodeAnalysis;
using Brejc.Common.Tasks;
using Brejc.Geometry;

using Brejc.Common.Commands;
namespace Maperitive.Commands {
	/// <summary>
	/// Downloads OpenStreetMap data using XAPI.
	/// </summary>
	[UserCommand(Alias = CommandAlias, Description = "downloads OSM data from an OSM XAPI server", HelpLink="DownloadOsm")]
	public class DownloadOsmDataCommand : UserCommandBase {
		public const string CommandAlias = "download-osm";
		private readonly ITaskFactory taskFactory;
		private readonly IRenderingRulesetsRegistry renderingRulesetsRegistry;
		/// <summary>
		/// Default service endpoint, kept unless the optional xapi-url argument replaces it through
		/// the XapiUrl setter.
		/// </summary>
		private string xapiUrl = "http://open.mapquestapi.com/xapi/api/0.6/*";

		public DownloadOsmDataCommand(ITaskFactory taskFactory, IRenderingRulesetsRegistry renderingRulesetsRegistry) {
			this.taskFactory = taskFactory;
			this.renderingRulesetsRegistry = renderingRulesetsRegistry;
		}

		[UserCommandArgument]
		public IGeometryBounds Bounds { get; set; }

		[UserCommandArgument(Name = "xapi-url", Description = "URL of the XAPI web service", Optional = true)]
		[SuppressMessage("Microsoft.Design", "CA1056:UriPropertiesShouldNotBeStrings")]
		public string XapiUrl {
			get { return xapiUrl; }
			set { xapiUrl = value; }
		}

		public override void Execute(ITaskExecutionContext context) {
			// Runs before any task is created, so nothing is downloaded without loaded rules.
			AssertThereIsAnActiveRuleset();
			var task = taskFactory.CreateDownloadOsmDataTask();
			task.Protocol = DownloadOsmProtocol.Xapi;
			// Only the geometry's bounding rectangle is passed on, so a non-rectangular area
			// downloads its whole enclosing rectangle.
			task.Bounds = Bounds.BoundingRectangle.Bounds;
			task.ServiceUrl = xapiUrl;
			var executor = context.GetAsynchronousTaskExecutor();
			executor.BeginTask(task);
		}

		private void AssertThereIsAnActiveRuleset() {
			// Treats both a missing ruleset and one whose Rules is null as nothing loaded.
			if (renderingRulesetsRegistry.ActiveRuleset == null || renderingRulesetsRegistry.ActiveRuleset.Rules == null) {
				throw new CommandExecutionException("You have not loaded any rulesets.");
			}
		}
	}
}
