/*
 * Matches one command-line argument against alternative option names and, on a match, passes a
 * boolean to a callback. A bare option means true, and an '=value' suffix is parsed as true or
 * false.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;

namespace Maperitive.CommandLine {
	public class BooleanOptionMatching : IExplicitOptionMatching {
		private readonly string optionSpecifier;
		private readonly string optionDescription;
		private readonly Action<bool> optionAction;
		/// <summary>
		/// Splits an argument at its first '=': "-exa=false" gives text "-exa" and value "false",
		/// while for "-exa" the value group does not succeed. An argument starting with '=' has no
		/// text and does not match.
		/// </summary>
		private Regex argRegex = new Regex( "^(?<text>[^\\=]+)(\\=(?<value>.*))?$", RegexOptions.Compiled | RegexOptions.IgnoreCase );

		public BooleanOptionMatching( string optionSpecifier, string optionDescription, Action<bool> optionAction ) {
			this.optionSpecifier = optionSpecifier;
			this.optionDescription = optionDescription;
			this.optionAction = optionAction;
		}

		public string OptionSpecifier {
			get { return optionSpecifier; }
		}

		public string OptionDescription {
			get { return optionDescription; }
		}

		/// <summary>
		/// Returns false without side effects when the name differs, so the parser tries the next
		/// matching; on a match the callback runs before true is returned.
		/// </summary>
		public bool IsMatch( string argument ) {
			var match = argRegex.Match( argument );
			if ( !match.Success ) {
				return false;
			}
			var argText = match.Groups[ "text" ].Value;
			if ( !IsOptionSpecifierMatched( argText ) ) {
				return false;
			}

			bool argValue = GetArgValue( argText, match );
			optionAction( argValue );
			return true;
		}

		private bool IsOptionSpecifierMatched( string argText ) {
			// Alternatives are split on '|', trimmed and compared ignoring case, so "-?|-h|-help"
			// accepts "-HELP".
			foreach ( string specifierText in optionSpecifier.Split( '|' ) ) {
				string specifierTextTrimmed = specifierText.Trim();
				if ( String.Compare( argText, specifierTextTrimmed, StringComparison.OrdinalIgnoreCase ) == 0 ) {
					return true;
				}
			}
			return false;
		}

		private static bool GetArgValue( string argText, Match match ) {
			// A bare flag such as "-h" counts as true.
			if ( !match.Groups[ "value" ].Success ) {
				return true;
			}
			string valueString = match.Groups[ "value" ].Value;
			bool value;
			// TryParse accepts true or false in any letter case; "-exa=yes", or the empty value
			// from "-exa=", reaches the exception, which the parser stores as its error.
			if ( Boolean.TryParse( valueString, out value ) ) {
				return value;
			}
			throw new ArgumentException( String.Format( CultureInfo.InvariantCulture,
			                                            "Option '{0}' has an invalid value '{1}'. Only 'true' or 'false' are allowed.",
			                                            argText, valueString ) );
		}
	}
}
