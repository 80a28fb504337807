/*
 * Runs each argument through a list of option matchings and collects the results in one settings
 * object. Subclasses fill the list through the protected registration methods, and the order of
 * registration decides which matching wins.
 */
using System;
using System.Collections.Generic;

namespace Maperitive.CommandLine {
	public class CommandLineParserBase : ICommandLineParser {
		/// <summary>
		/// One instance for the parser's lifetime; each Parse call writes into it and returns it,
		/// so a second call adds to the same Scripts list.
		/// </summary>
		private CommandLineSettings settings = new CommandLineSettings();
		private List<IOptionMatching> matchings = new List<IOptionMatching>();

		public IList<IOptionMatching> Options {
			get { return matchings; }
		}

		public CommandLineSettings Parse( IEnumerable<string> args ) {
			try {
				// Matchings are tried in registration order until one returns true; an argument
				// that none accepts is ignored without error.
				foreach ( var arg in args ) {
					foreach ( var om in matchings ) {
						if ( om.IsMatch( arg ) ) {
							break;
						}
					}
				}
			} catch ( ArgumentException ex ) {
				// A rejected or malformed argument stops parsing there and is reported through
				// Settings.Error instead of being thrown; later arguments are not processed.
				settings.Error = ex;
			}
			return settings;
		}

		protected CommandLineSettings Settings {
			get { return settings; }
		}

		protected void AddOption( string optionText, string description, Action<bool> optionAction ) {
			matchings.Add( new BooleanOptionMatching( optionText, description, optionAction ) );
		}

		protected void AddOption( string optionText, string description, Action<int> optionAction ) {
			matchings.Add( new IntOptionMatching( optionText, description, optionAction ) );
		}

		protected void ReportErrorOnAnyOtherOptions( string optionPrefix ) {
			matchings.Add( new UnsupportedOptionMatching( optionPrefix ) );
		}

		protected void CustomOptionMatch( Func<string, bool> optionMatchingFunc ) {
			matchings.Add( new CustomOptionMatching( optionMatchingFunc ) );
		}
	}
}
