using Brejc.Common.Commands;
using Brejc.Common.Tasks;
using Brejc.Geometry;
using Karta;
using Karta.MapControlling;

namespace Maperitive.Commands
{
    /// <summary>
    /// Command to move the map to its home location.
    /// </summary>
    [UserCommand(Alias = CommandAlias, Description = "moves the map to your home location", HelpLink = "GoHome")]
    public class GoHomeCommand : UserCommandBase
    {
        /// <summary>
        /// Alias for this command.
        /// </summary>
        public const string CommandAlias = "go-home";

        /// <summary>
        /// The map instance held by the main map context at construction is the one this command
        /// moves.
        /// </summary>
        private readonly IMap map;
        private readonly BasicUserSettings userSettings;

        /// <summary>
        /// Initializes a new instance of the <see cref="GoHomeCommand"/> class.
        /// </summary>
        /// <param name="mainMapContext">The main map context.</param>
        /// <param name="userSettings">The user settings.</param>
        public GoHomeCommand(IMainMapContext mainMapContext, BasicUserSettings userSettings)
        {
            this.map = mainMapContext.MainMap;
            this.userSettings = userSettings;
        }

        /// <inheritdoc />
        public override void Execute(ITaskExecutionContext context)
        {
            // The home location and zoom are read from the settings at execution time, so later
            // changes to them take effect.
            this.map.MapProjection.CreateNavigator().CenterMapOnPoint(
                new PointD2(this.userSettings.HomeLocation.X, this.userSettings.HomeLocation.Y),
                this.userSettings.HomeLocation.Zoom);
        }
    }
}
