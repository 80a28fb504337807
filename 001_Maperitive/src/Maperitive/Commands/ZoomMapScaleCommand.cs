/*
 * Sets the main map's zoom from a map scale given by the user. Converting scale to zoom needs the
 * display's pixel density, so the required "display.ppi" user setting is read on each run. The
 * scale and that density are passed to the projection navigator.
 */
using Brejc.Common.Commands;
using Brejc.Common.Props;
using Brejc.Common.Tasks;
using Brejc.MapProjections;
using Karta;
using Karta.MapControlling;

namespace Maperitive.Commands
{
    [UserCommand(Alias = "zoom-map-scale", Description = "sets the zoom level of the map view using the map scale value", HelpLink = "ZoomMapScale")]
    public class ZoomMapScaleCommand : UserCommandBase
    {
        private readonly IMap map;
        private readonly IUserSettings userSettings;

        /// <summary>
        /// The "scale" argument as given; it is passed on to the navigator without any check on its
        /// range.
        /// </summary>
        private double mapScale;

        public ZoomMapScaleCommand(IMainMapContext mainMapContext, IUserSettings userSettings)
        {
            this.map = mainMapContext.MainMap;
            this.userSettings = userSettings;
        }

        [UserCommandArgument(Name = "scale", Description = "map scale")]
        public double MapScale
        {
            get
            {
                return this.mapScale;
            }

            set
            {
                this.mapScale = value;
            }
        }

        public override void Execute(ITaskExecutionContext context)
        {
            // GetRequired is used because the conversion cannot go ahead without this setting, and
            // reading it on every run picks up changes made with set-setting.
            float ppi = this.userSettings.GetRequired<float>("display.ppi");
            this.map.MapProjection.CreateNavigator().SetMapScale(this.mapScale, ppi);
        }
    }
}
