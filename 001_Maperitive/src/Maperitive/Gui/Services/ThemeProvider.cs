/*
 * Holds the current Theme, set through the constructor or the property at any time.
 */
using Maperitive.Gui.Models;

namespace Maperitive.Gui.Services
{
	public class ThemeProvider : IThemeProvider
	{
		public ThemeProvider() { }

		public ThemeProvider(Theme theme)
		{
			this.Theme = theme;
		}

		public Theme Theme { get; set; }
	}
}
