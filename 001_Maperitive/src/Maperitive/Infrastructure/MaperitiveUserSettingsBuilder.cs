// The schema of Maperitive's own user settings (the ids the program reads; the libraries and Deska register theirs).
using Brejc.Common.Props;
using Brejc.Common.Props.PropertyTypes;

namespace Maperitive.Infrastructure
{
    /// <summary>
    /// Each entry adds an id, a value type and a default to the schema, together with either a
    /// description or the Hidden mark.
    /// </summary>
    public class MaperitiveUserSettingsBuilder : IUserSettingsProvider
    {
        public void RegisterSettings(PropertiesSchemaBuilder schemaBuilder)
        {
            // user.overpass.query is the only entry added without a default value.
            // gui.history.recentscripts is the only one added through a type handler
            // (StringListTypeHandler), with an empty string array as its default. The completion
            // signal's minimum is 5 seconds.
            schemaBuilder
                .Add<bool>("user.command-line-autocompletion", true).Description("Completes command names while typing them in the command prompt")
                .Add<int>("scripts.completion-signal.min-duration-sec", 5).Description("Beeps when a script or command that ran at least this many seconds ends")
                .Add<string>("user.overpass.url", "http://127.0.0.1:8080/api/interpreter").Description("The Overpass API address used by download-osm-overpass")
                .Add<string>("user.overpass.query").Description("The Overpass query used by download-osm-overpass (empty: all data in the bounds)")
                .Add<bool>("app.update.bleeding-edge", false).Description("Notifies about beta releases too")
                .Add<bool>("app.update.obsolete", false).Hidden
                .Add<bool>("app.welcome.shown", false).Hidden
                .Add<bool>("map.decoration.grid", true).Description("Shows the map grid")
                .Add<bool>("map.decoration.scale", true).Description("Shows the map scale")
                .AddOfType<StringListTypeHandler>("gui.history.recentscripts", new string[0]).Hidden
                .Finish();
        }
    }
}
