/*
 * Defines the command-line grammar by registering matchings in the order they are tried: three
 * boolean options, then a rule rejecting any other dash argument, then a catch-all for script
 * files.
 */
namespace Maperitive.CommandLine {
	public class CommandLineParser : CommandLineParserBase {
		public CommandLineParser(){
			AddOption( "-?|-h|-help", "Displays this help message.", x => Settings.ShowHelp = x );

			AddOption( "-defscr|-defaultscript", "Specifies whether to run the default script or not. By default, the default script is run if no other scripts are specified. If one or more user scripts are specified, the default script will not be run unless specified.", x => Settings.RunDefaultScript = x );

			AddOption( "-exa|-exitafter", "Specifies whether Maperitive should exit upon finishing running scripts. By default Maperitive will not exit.", x => Settings.ExitAfter = x );

			ReportErrorOnAnyOtherOptions( "-" );

			// Last in order, so it only sees arguments every earlier matching refused; it always
			// accepts, adding the argument to Scripts.
			CustomOptionMatch( x => {
				                   Settings.Scripts.Add( x );
				                   return true;
			                   } );
		}
	}
}
