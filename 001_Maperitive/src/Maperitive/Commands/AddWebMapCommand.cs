/*
 * Implements the add-web-map command, which turns a named web map provider into a layer on the
 * main map. Execute checks the name with the provider factory and then asks that factory for a
 * provider. It wraps the provider in a layer through the layer factory, applies the optional
 * background flag and uses the intensity as the layer's opacity. It then adds the layer to the map
 * and stores the layer's user index in the shared layer-registry parameter, so that later commands
 * taking a source index can find the new layer.
 */
using System.Diagnostics.CodeAnalysis;
using System.Text;

using Brejc.Cartography;
using Brejc.Common;
using Brejc.Common.Commands;
using Brejc.Common.Tasks;

using Karta.DataSources;
using Karta.DataSources.WebMaps;
using Karta.MapControlling;
using Karta.Scripting.Parameters;
using log4net;

namespace Maperitive.Commands
{
    [UserCommand(Alias = AddWebMapCommand.CommandAlias, Description = "adds a web map source to the map", HelpLink = "AddWebMap")]
    public class AddWebMapCommand : UserCommandBase
    {
        public const string CommandAlias = "add-web-map";

        private static readonly ILog log = LogManager.GetLogger(typeof(AddWebMapCommand));

        private readonly IMapDataLayerRegistryParameter mapDataLayerRegistryParameter;
		private readonly IWebMapProviderFactory webMapProviderFactory;
        private readonly IMapDataLayerFactory mapDataLayerFactory;
        private readonly Karta.IMap map;
        /// <summary>
        /// Nullable so that leaving the argument out keeps whatever background setting the layer
        /// factory gave the layer; only an explicit true or false overrides it.
        /// </summary>
        private bool? background;
        /// <summary>
        /// Provider used when no provider argument is given.
        /// </summary>
        private string webMapProviderName = "mapnik";
        /// <summary>
        /// Copied unchanged into the layer's Opacity; nothing here clamps it to the 0 to 1 range
        /// named in the argument description.
        /// </summary>
        private float intensity = 1f;

        public AddWebMapCommand(IWebMapProviderFactory webMapProviderFactory, IMapDataLayerFactory mapDataLayerFactory, IMainMapContext mainMapContext, IMapDataLayerRegistryParameter mapDataLayerRegistryParameter)
        {
            this.webMapProviderFactory = webMapProviderFactory;
            this.mapDataLayerFactory = mapDataLayerFactory;
            this.map = mainMapContext.MainMap;
			this.mapDataLayerRegistryParameter = mapDataLayerRegistryParameter;
        }

        [UserCommandArgument(Name = "provider", Description = "name of the web map provider (mapnik, cyclosm, opentopomap...)", Optional = true, Default = true)]
        public string WebMapProviderName
        {
            get
            {
                return this.webMapProviderName;
            }
            set
            {
                this.webMapProviderName = value;
            }
        }

        [UserCommandArgument(Name = "intensity", Description = "intensity of the web map (from 0 to 1)", Optional = true)]
        public float Intensity
        {
            get
            {
                return this.intensity;
            }
            set
            {
                this.intensity = value;
            }
        }

        [UserCommandArgument(Name = "background", Description = "draw the map in background", Optional = true)]
        public bool? Background
        {
            get
            {
                return this.background;
            }
            set
            {
                this.background = value;
            }
        }

        public override void Execute(ITaskExecutionContext context)
        {
            if (log.IsDebugEnabled)
            {
                log.Debug("Execute");
            }

            // An unknown name fails here, before any provider or layer is created, and the message
            // lists every name the factory reports.
            if (!this.webMapProviderFactory.HasMapProvider(this.webMapProviderName))
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendFormat("Web map '{0}' does not exist. The following web maps are supported: ", this.webMapProviderName);
                sb.AppendList(this.webMapProviderFactory.ListMapProviders(), ", ");
                sb.Append(',');
                throw new CommandExecutionException(sb.ToString());
            }

            var webMapProvider = this.webMapProviderFactory.CreateWebMapProvider(this.webMapProviderName);
            var layer = this.mapDataLayerFactory.CreateWebMapLayer(webMapProvider);

            // With no value the layer keeps the DrawInBackground value it was created with.
            if (this.background.HasValue)
            {
                layer.DrawInBackground = this.background.Value;
            }

            layer.Opacity = this.intensity;

			this.map.AddLayer(layer);

            // The index is read after AddLayer, because the layer has a user index only once it is
            // on the map.
            int layerIndex = map.GetIndexOfUserLayer(layer);
			this.mapDataLayerRegistryParameter.SetValue(layerIndex);
        }
    }
}
