/*
 * Holds the settings parsed from the bootstrapper's command-line arguments.
 */
namespace Maperitive.Bootstrapper
{
	public class CommandLineOptions
	{
		public bool RestartMaperitive { get; set; }
		public string DestinationDir { get; set; }
		public string MaperitiveExe { get; set; }
	}
}
