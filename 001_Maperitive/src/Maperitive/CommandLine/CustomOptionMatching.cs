/*
 * Adapts a delegate into an option matching; the delegate applies the argument and, by returning
 * true, keeps later matchings from seeing it.
 */
using System;

namespace Maperitive.CommandLine {
	public class CustomOptionMatching : IOptionMatching {
		private readonly Func<string, bool> optionMatchingFunc;

		public CustomOptionMatching( Func<string, bool> optionMatchingFunc ) {
			this.optionMatchingFunc = optionMatchingFunc;
		}

		public bool IsMatch( string argument ) {
			return optionMatchingFunc( argument );
		}
	}
}
