// Stand-in for the missing Karta map engine: the user settings of the map engine (where web map tiles come from).
using System;
using Brejc.Common.Props;
using Karta.DataSources.WebMaps;

namespace Karta.Infrastructure
{
    public class KartaUserSettingsBuilder : IUserSettingsProvider
    {
        public void RegisterSettings(PropertiesSchemaBuilder schemaBuilder)
        {
            schemaBuilder.Add<string>(WebMapProviderFactory.TilesUrlSetting, "http://127.0.0.1:8080/tiles/{provider}/{z}/{x}/{y}.png")
                .Description("URL pattern of the web map tiles ({provider}, {z}, {x}, {y})")
                .Finish();
        }
    }
}
