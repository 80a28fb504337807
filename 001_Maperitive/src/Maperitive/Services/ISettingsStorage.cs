using Brejc.Common.Props;

namespace Maperitive.Services
{
    /// <summary>
    /// Defines a service that loads and saves application settings.
    /// </summary>
    public interface ISettingsStorage
    {
        /// <summary>
        /// Gets the current settings.
        /// </summary>
        IProperties Current { get; set; }        

        /// <summary>
        /// Loads the previous application settings.
        /// If there are no previous settings, then this method loads the default settings.
        /// </summary>
        /// <returns></returns>
        IProperties LoadSettings();

        /// <summary>
        /// Saves the application settings.
        /// </summary>
        /// <param name="settings">The properties.</param>
        void SaveSettings(IProperties settings);
    }
}
