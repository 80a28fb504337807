// Stand-in for the missing Deska framework: the user settings of the GUI shell (full screen mode, floating windows).
using Brejc.Common.Props;

namespace Deska
{
    public class DeskaUserSettingsProvider : IUserSettingsProvider
    {
        public void RegisterSettings(PropertiesSchemaBuilder schemaBuilder)
        {
            schemaBuilder
                .Add<bool>("gui.fullscreen", false).Description("Shows the main window in full screen mode")
                .Add<bool>("gui.layout.assistant.visible", false).Description("Shows the Assistant window")
                .Add<bool>("gui.layout.properties.visible", false).Description("Shows the Properties window")
                .Add<bool>("gui.layout.news.visible", false).Hidden
                .Finish();
        }
    }
}
