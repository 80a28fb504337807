/*
 * Downloads OSM data for a bounding box from an Overpass API server, parses the XML response into
 * a new OSM data source, and shows the result as a new layer on the main map. ExecuteTask leases a
 * client from CreateClient to build the request URL. It then streams the HTTP response through an
 * OsmXmlReader into the data source. Before adding the layer it checks for an abort and for
 * server-reported runtime errors. Finally it records the layer's index in the registry parameter
 * and zooms the map to the data's bounding box.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using Brejc.Common.Commands;
using Brejc.Common.Misc;
using Brejc.Common.Tasks;
using Brejc.Common.Web;
using Brejc.OsmLibrary;
using Brejc.OsmLibrary.OsmApi;
using Brejc.SpatialReferencing;
using log4net;
using Brejc.Geometry;
using Karta.Scripting.Parameters;
using Brejc.Rasters;
using System.Net;
using Maperitive.Services;
using Karta.MapControlling;
using Karta.DataSources;
using Karta;

namespace Maperitive.Processing.Tasks
{
    public class DownloadOsmDataTask : TaskBase, IDownloadOsmDataTask
    {
        private readonly IMap map;
        private readonly IWebClientFactory webClientFactory;
        private readonly IMapDataSourceFactory mapDataSourceFactory;
        private readonly IRenderingRulesetsRegistry rulesetsRegistry;
        private readonly IMapDataLayerRegistryParameter mapDataLayerRegistryParameter;
        private readonly IOsmReadOnlyClientFactory osmReadOnlyClientFactory;
        private readonly ISrsTransformationService srsTransformationService;
        /// <summary>
        /// Two minutes by default. It is passed to DownloadData along with the request URL.
        /// </summary>
        private TimeSpan downloadTimeout = TimeSpan.FromSeconds(120);
        /// <summary>
        /// Only DownloadOsmProtocol.OverpassApi is handled. CreateClient throws
        /// NotSupportedException for any other value.
        /// </summary>
        private DownloadOsmProtocol protocol;

        public DownloadOsmDataTask(
            IMainMapContext mainMapContext,
            Brejc.Common.Web.IWebClientFactory webClientFactory,
            Karta.DataSources.IMapDataSourceFactory mapDataSourceFactory,
            IRenderingRulesetsRegistry rulesetsRegistry,
            IMapDataLayerRegistryParameter mapDataLayerRegistryParameter,
            IOsmReadOnlyClientFactory osmReadOnlyClientFactory,
            ISrsTransformationService srsTransformationService)
        {
            // The map is captured once here, so this task adds layers to whichever map was the
            // main map at construction time.
            this.map = mainMapContext.MainMap;
            this.webClientFactory = webClientFactory;
            this.mapDataSourceFactory = mapDataSourceFactory;
            this.rulesetsRegistry = rulesetsRegistry;
            this.mapDataLayerRegistryParameter = mapDataLayerRegistryParameter;
            this.osmReadOnlyClientFactory = osmReadOnlyClientFactory;
            this.srsTransformationService = srsTransformationService;
        }

        public override Brejc.Common.Tasks.TaskType TaskType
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
                return "Downloading OSM Data";
            }
        }

        public Bounds2 Bounds { get; set; }

        public string ServiceUrl { get; set; }

        public DownloadOsmProtocol Protocol
        {
            get
            {
                return this.protocol;
            }
            set
            {
                this.protocol = value;
            }
        }

        public TimeSpan DownloadTimeout
        {
            get
            {
                return this.downloadTimeout;
            }
            set
            {
                this.downloadTimeout = value;
            }
        }

        /// <summary>
        /// An optional Overpass query. When it is null, CreateClient leaves the client's own query
        /// untouched.
        /// </summary>
        public string Query { get; set; }

        public override bool RequiresUserInput()
        {
            return false;
        }

        public override void ExecuteTask(ITaskExecutionContext context)
        {
            OsmFileMapDataSource dataSource;
            using (FactoryLease<IOsmReadOnlyClient> clientLease = this.CreateClient())
            {
                var client = clientLease.Obj;
                // new Uri throws before any request is sent if ServiceUrl is null or is not an
                // absolute URI.
                client.ServiceUrl = new Uri(this.ServiceUrl);
                client.DownloadBounds = this.Bounds;

                // The client builds the request URL from the service URL and bounds assigned
                // above, plus any query set in CreateClient.
                Uri uri = client.ConstructRequestUrl();

                // The data source is created before the download so that the reader callback can
                // fill its OsmData in place.
                dataSource = this.mapDataSourceFactory.CreateOsmFileMapDataSource();

                context.Write("Sending a request to the server ('{0}')...", uri);

                // create the web client
                using (FactoryLease<IWebClient> webClientLease = new FactoryLease<IWebClient>(this.webClientFactory.CreateWebClient(), this.webClientFactory))
                {
                    try
                    {
                        // DownloadData hands the response stream to this callback, which parses it
                        // directly into the data source.
                        webClientLease.Obj.DownloadData(uri, this.downloadTimeout,
                            stream =>
                            {
                                // read the data from the web response into the OSM data structure
                                OsmReaderSettings osmReaderSettings = new OsmReaderSettings();
                                osmReaderSettings.NodesCounterMarker = 10000;
                                osmReaderSettings.WaysCounterMarker = 1000;
                                osmReaderSettings.RelationsCounterMarker = 100;
                                // Cancellation is turned off for the parse, so abort is checked
                                // only after the whole response has been read.
                                IOsmReader osmReader = new OsmXmlReader() { AllowCancellation = false, TaskExecutionContext = context };
                                osmReader.Read(stream, dataSource.OsmData);
                            });
                    }
                    catch (WebException webex)
                    {
                        throw new CommandExecutionException(string.Format(CultureInfo.InvariantCulture, "Could not download the OSM data: {0}", webex.Message));
                    }
                }

                // An abort after the download leaves the map untouched, and the filled data source
                // is not added as a layer.
                if (context.ShouldAbort)
                {
                    return;
                }

                // Each note is a pair whose second item is the text. All notes are echoed to the
                // output before the error check below.
                foreach (var note in dataSource.OsmData.Notes.AsQueryable().Select(x => x.Item2))
                {
                    context.Write("Server reported: '{0}'", note);
                }

                // A remark note whose text contains 'runtime error' is treated as a failed query.
                // The data source is destroyed and the method returns normally without adding a
                // layer, so no exception reaches the executor.
                if (dataSource.OsmData.Notes.AsQueryable().Any(x => x.Item1 == "remark" && x.Item2.Contains("runtime error")))
                {
                    this.mapDataSourceFactory.Destroy(dataSource);
                    return;
                }

                // Records the requested bounds in the downloaded data as a bounding box labelled
                // Overpass API.
                dataSource.OsmData.AddBoundingBox(new OsmBoundingBox(this.Bounds, "Overpass API"));

                IMapDataLayer osmDataLayer = dataSource.CreateLayer();
                // The layer gets the rules of whichever ruleset is active at this moment.
                osmDataLayer.SetRules(this.rulesetsRegistry.ActiveRuleset.Rules);

                this.map.AddLayer(osmDataLayer);

                // The index is looked up after AddLayer because the map assigns the layer's
                // position.
                int layerIndex = this.map.GetIndexOfUserLayer(osmDataLayer);
                this.mapDataLayerRegistryParameter.SetValue(layerIndex);

                var bbox = dataSource.BoundingBox;
                // The box comes from the data source, not from Bounds. It is transformed into the
                // map's SRID and passed to ZoomToArea with a factor of 1.01. A missing or unset
                // box skips the zoom.
                if (bbox != null && bbox.IsSet)
                {
                    var transformedBbox = this.srsTransformationService.TransformBbox(bbox, this.map.Srid);
                    this.map.MapProjection.CreateNavigator().ZoomToArea(transformedBbox.Bounds, 1.01f);
                }
            }
        }

        /// <summary>
        /// Returns a lease on an Overpass API client, which the caller must dispose. When Query is
        /// set, the client is cast to IOverpassApiClient to assign it, so the factory's client must
        /// implement that interface.
        /// </summary>
        private FactoryLease<IOsmReadOnlyClient> CreateClient()
        {
            FactoryLease<IOsmReadOnlyClient> lease;
            if (this.Protocol == DownloadOsmProtocol.OverpassApi)
            {
                lease = new FactoryLease<IOsmReadOnlyClient>(this.osmReadOnlyClientFactory.CreateOverpassApiClient(), this.osmReadOnlyClientFactory);
            }
            else
            {
                throw new NotSupportedException();
            }

            if (this.Protocol == DownloadOsmProtocol.OverpassApi && this.Query != null)
            {
                ((IOverpassApiClient)lease.Obj).Query = this.Query;
            }

            return lease;
        }
    }
}
