/*
 * Stores the main map's current view as the home location in the basic user settings. It reads the
 * first three parameters of the projection's observer as doubles, in index order, and builds a
 * MapPosition from them. The map view itself is not changed.
 */
using Brejc.Common.Commands;
using Brejc.Common.Tasks;
using Brejc.MapProjections;
using Karta;
using Karta.MapControlling;

namespace Maperitive.Commands
{
    [UserCommand(Alias = CommandAlias, Description = "marks the current map view as your home location", HelpLink = "SetHome")]
    public class SetHomeCommand : UserCommandBase
    {
        public const string CommandAlias = "set-home";
        private readonly BasicUserSettings userSettings;
        private readonly IMap map;

        public SetHomeCommand(IMainMapContext mainMapContext, BasicUserSettings userSettings)
        {
            this.map = mainMapContext.MainMap;
            this.userSettings = userSettings;
        }

        public override void Execute(ITaskExecutionContext context)
        {
            // The observer is read at execution time, so the stored home is whatever view is shown
            // at that moment.
            var observer = this.map.MapProjection.Observer;
            // Parameters 0, 1 and 2 fill the MapPosition constructor arguments in that order; the
            // observer must expose at least three parameters readable as double.
            this.userSettings.HomeLocation = new MapPosition(
                observer.GetParameter<double>(0),
                observer.GetParameter<double>(1),
                observer.GetParameter<double>(2));
        }
    }
}
