/*
 * Holds the outcome of parsing the command line: option values, script files in the order given,
 * and any parsing error.
 */
using System.Collections.Generic;

namespace Maperitive.CommandLine {
	public class CommandLineSettings {
		/// <summary>
		/// Null means the option did not appear, which differs from an explicit false such as
		/// "-h=false".
		/// </summary>
		private bool? showHelp;
		private bool? runDefaultScript;
		private bool? exitAfter;
		
		private List<string> scripts = new List<string>();
		private System.Exception error;

		public System.Exception Error {
			get { return error; }
			set { error = value; }
		}

		public bool? ExitAfter {
			get { return exitAfter; }
			set { exitAfter = value; }
		}

		public bool? RunDefaultScript {
			get { return runDefaultScript; }
			set { runDefaultScript = value; }
		}

		public int? ViewWidth { get; set; }

		public int? ViewHeight { get; set; }

		public IList<string> Scripts {
			get { return scripts; }
		}

		public bool? ShowHelp {
			get { return showHelp; }
			set { showHelp = value; }
		}
	}
}
