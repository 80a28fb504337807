namespace Maperitive
{
    using Brejc.Common.Props;
    using Karta;

    /// <summary>
    /// Model for the persisted user settings.
    /// </summary>
    public class BasicUserSettings : IUserSettingsConsumer
    {
        private const string HomeLocationSetting = "user.home-location";
        private const string LastLocationSetting = "user.last-location";

        private MapPosition homeLocation;
        private MapPosition lastLocation;

        /// <summary>
        /// Gets or sets the home location.
        /// </summary>
        /// <value>The home location.</value>
        public MapPosition HomeLocation
        {
            get { return homeLocation; }
            set { homeLocation = value; }
        }

        /// <summary>
        /// Gets or sets the last location.
        /// </summary>
        /// <value>The last location.</value>
        public MapPosition LastLocation
        {
            get { return lastLocation; }
            set { lastLocation = value; }
        }

        /// <summary>
        /// Consumes the settings.
        /// </summary>
        /// <param name="schemaBuilder">The schema builder.</param>
        /// <param name="settings">The settings values.</param>
        public void ConsumeSettings(PropertiesSchemaBuilder schemaBuilder, IUserSettings settings)
        {
            // Both keys are declared in the schema as hidden before they are read. The home
            // location gets a default value, and the last location is declared without one.
            schemaBuilder
                .Add<MapPosition>(HomeLocationSetting, new MapPosition(15.5932, 46.5172, 14))
                    .Hidden
                .Add<MapPosition>(LastLocationSetting)
                    .Hidden
                .Finish();

            // Reads come only after Finish, so both keys are in the schema by then.
            homeLocation = settings.Get<MapPosition>(HomeLocationSetting);
            lastLocation = settings.Get<MapPosition>(LastLocationSetting);
        }

        /// <summary>
        /// Persists the settings.
        /// </summary>
        /// <param name="settings">The settings.</param>
        public void PersistSettings(IUserSettings settings)
        {
            // Writes back under the same keys ConsumeSettings declares, so the next
            // ConsumeSettings reads these values.
            settings.SetValue(HomeLocationSetting, homeLocation);
            settings.SetValue(LastLocationSetting, lastLocation);
        }
    }
}
