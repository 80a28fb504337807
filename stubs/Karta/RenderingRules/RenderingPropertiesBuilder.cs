// Stand-in for the missing Karta map engine: the settings provider for map rendering (the rendering properties live in the rulesets, so it adds no user setting).
using System;
using Brejc.Common.Props;

namespace Karta.RenderingRules
{
    public class RenderingPropertiesBuilder : IUserSettingsProvider
    {
        public void RegisterSettings(PropertiesSchemaBuilder schemaBuilder)
        {
        }
    }
}
