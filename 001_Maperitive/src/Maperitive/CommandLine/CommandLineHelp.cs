/*
 * Builds the usage text for the command line: an optional error line, the usage pattern with the
 * given executable name, then one block per named option taken from the parser's option list.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Text;

namespace Maperitive.CommandLine {
	public class CommandLineHelp : ICommandLineHelp {
		private readonly ICommandLineParser commandLineParser;

		public CommandLineHelp( ICommandLineParser commandLineParser ) {
			this.commandLineParser = commandLineParser;
		}

		[SuppressMessage( "Microsoft.Performance", "CA1800:DoNotCastUnnecessarily" )]
		public string GetCommandLineHelp( string applicationExeName, Exception error ) {
			StringBuilder sb = new StringBuilder();
			if ( error != null ) {
				sb.AppendFormat( "ERROR: {0}", error.Message );
				sb.AppendLine();
				sb.AppendLine();
			}
			sb.AppendLine( "USAGE:" );
			sb.AppendFormat( "\t{0} [options] [script 1 file] [script 2 file] ... [script N file]", applicationExeName );
			sb.AppendLine();
			sb.AppendLine();
			sb.AppendLine( "OPTIONS:" );
			// Only matchings that expose a specifier and description are listed; the catch-all
			// matchings for unknown options and script files are skipped.
			foreach ( IOptionMatching om in commandLineParser.Options ) {
				IExplicitOptionMatching eom = om as IExplicitOptionMatching;
				if ( eom != null ) {
					sb.AppendFormat( "{0}", eom.OptionSpecifier );
					sb.AppendLine();
					sb.AppendFormat( "{0}", eom.OptionDescription );
					sb.AppendLine();
					sb.AppendLine();
				}
			}
			return sb.ToString();
		}
	}
}
