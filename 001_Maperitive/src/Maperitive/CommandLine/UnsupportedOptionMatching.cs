/*
 * Rejects any argument that starts with a given prefix by throwing, and lets all others pass to
 * later matchings.
 */
using System;
using System.Globalization;

namespace Maperitive.CommandLine {
	public class UnsupportedOptionMatching : IOptionMatching {
		private readonly string optionPrefix;

		public UnsupportedOptionMatching( string optionPrefix ) {
			this.optionPrefix = optionPrefix;
		}

		public bool IsMatch( string argument ) {
			// The prefix test ignores case; placed after the known options, it turns an unknown
			// "-foo" into an ArgumentException, and a script path starting with the prefix is
			// rejected the same way.
			if ( argument.StartsWith( optionPrefix, StringComparison.OrdinalIgnoreCase ) ) {
				throw new ArgumentException( String.Format( CultureInfo.InvariantCulture,
				                                            "Unrecognized option '{0}'",
				                                            argument ) );
			}
			return false;
		}
	}
}
