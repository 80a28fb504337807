/*
 * Registers the application's shell services with the container during initialization, after the
 * base initialization has run, chaining each registration onto the container.
 */
using TreasureChest;
using Maperitive.CommandLine;
using Maperitive.PythonScripting;
using Maperitive.Services;
using Maperitive.Updating;
using Karta.Extensibility;
using Karta.Infrastructure;

namespace Maperitive.ChestInfrastructure {
	public class MaperitiveShellExtension : ChestExtensionBase {
		public override void Initialize( IChestMaster chest ) {
			base.Initialize( chest );
			chest
				.Add<IApplicationShell>()
				.Add<IAppUpdatesInfoFetcher, AppUpdatesInfoFetcher>()
				.Add<ICommandLineHelp>()
				.Add<IErrorReporter, ErrorReporter>()
				.Add<IMailService, MailService>()
				.Add<MaperitivePythonOutputStream>()
				.Add<IPythonOutput, MaperitivePythonOutput>()
				.Add<Processing.ITaskSensitiveExecutorFactory>()
				.AddTransient<ICommandLineParser, CommandLineParser>();
		}
	}
}
