/*
 * Starts an OSM data download from an Overpass API server for a given area. Execute first requires
 * an active ruleset that has rules. It then fills a download task from the factory with the
 * Overpass protocol, the bounding rectangle of Bounds, a service URL and a query. The URL and the
 * query fall back to user settings when they are not given as arguments. The filled task is passed
 * to BeginTask on the context's asynchronous task executor rather than being run inline.
 */
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Brejc.Common.Commands;
using Brejc.Common.Props;
using Brejc.Common.Tasks;
using Maperitive.Processing;
using Maperitive.Processing.Tasks;
using Maperitive.Services;
using Brejc.Geometry;

namespace Maperitive.Commands
{
    [UserCommand(Alias = CommandAlias, Description = "downloads OSM data from an Overpass API server")]
    public class DownloadOsmOverpassCommand : UserCommandBase
    {
        public const string CommandAlias = "download-osm-overpass";

        private readonly ITaskFactory taskFactory;
        private readonly IRenderingRulesetsRegistry renderingRulesetsRegistry;
        private readonly IUserSettings userSettings;

        public DownloadOsmOverpassCommand(ITaskFactory taskFactory, IRenderingRulesetsRegistry renderingRulesetsRegistry, IUserSettings userSettings)
        {
            this.taskFactory = taskFactory;
            this.renderingRulesetsRegistry = renderingRulesetsRegistry;
            this.userSettings = userSettings;
        }

        /// <summary>
        /// Gets or sets the download area bounds.
        /// </summary>
        [UserCommandArgument]
        public IGeometryBounds Bounds
        {
            get;
            set;
        }

        private string serviceUrl;
        /// <summary>
        /// Gets ot sets the service URL.
        /// </summary>
        [UserCommandArgument(Optional = true, Name = "service-url", Description = "URL of the Overpass API service")]
        [SuppressMessage("Microsoft.Design", "CA1056:UriPropertiesShouldNotBeStrings")]
        public string ServiceUrl
        {
            get { return serviceUrl; }
            set { serviceUrl = value; }
        }

        /// <summary>
        /// Gets or sets the query to use to get data
        /// </summary>
        [UserCommandArgument(Optional = true, Name = "query", Description = "query to use (use $b$ as a bbox placeholder)")]
        public string Query
        {
            get;
            set;
        }

        /// <summary>
        /// Execute the command.
        /// </summary>
        public override void Execute(ITaskExecutionContext context)
        {
            AssertThereIsAnActiveRuleset();

            IDownloadOsmDataTask task = taskFactory.CreateDownloadOsmDataTask();
            task.Protocol = DownloadOsmProtocol.OverpassApi;
            // Bounds is not marked optional and is dereferenced here, so it must be set before
            // Execute runs. Only its bounding rectangle is used, so any area shape becomes its
            // enclosing box.
            task.Bounds = Bounds.BoundingRectangle.Bounds;
            // An explicit service-url argument wins; otherwise the value of the
            // "user.overpass.url" setting is used as it stands.
            if (serviceUrl != null)
            {
                task.ServiceUrl = serviceUrl;
            }
            else
            {
                task.ServiceUrl = userSettings.Get<string>("user.overpass.url");
            }

            // The query follows the same override rule as the URL. Any $b$ placeholder is passed
            // on unchanged here.
            if (Query != null)
            {
                task.Query = Query;
            }
            else
            {
                task.Query = userSettings.Get<string>("user.overpass.query");
            }

            context.GetAsynchronousTaskExecutor().BeginTask(task);
        }

        private void AssertThereIsAnActiveRuleset()
        {
            // A missing ruleset and a ruleset whose Rules is null both count as nothing loaded.
            // The check runs before any task is created.
            if (renderingRulesetsRegistry.ActiveRuleset == null || renderingRulesetsRegistry.ActiveRuleset.Rules == null)
            {
                throw new CommandExecutionException("You have not loaded any rulesets.");
            }
        }
    }
}
