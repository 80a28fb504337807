// Stand-in for the missing Brejc.Geometry library: the user settings the geometry and printing code reads (display PPI, printing paper).
using Brejc.Cartography.Printing;
using Brejc.Common.Props;

namespace Brejc.Geometry.Infrastructure
{
    public class BrejcGeometryUserSettingsBuilder : IUserSettingsProvider
    {
        public void RegisterSettings(PropertiesSchemaBuilder schemaBuilder)
        {
            schemaBuilder
                .Add<float>("display.ppi", 100).Description("display resolution (pixels per inch), used for map scales")
                .Add<Paper>("print.paper", new Paper()).Description("the paper used for printing bounds")
                .Finish();
        }
    }
}
