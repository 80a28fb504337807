using Maperitive.Gui.Models;

namespace Maperitive.Gui.Services
{
    /// <summary>
    /// A service that provides the application theme.
    /// </summary>
    public interface IThemeProvider
    {
        /// <summary>
        /// Gets the current application theme.
        /// </summary>
        Theme Theme { get; }
    }
}
