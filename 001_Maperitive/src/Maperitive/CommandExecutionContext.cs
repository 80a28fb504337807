/*
 * Carries the state for a running command: a base directory for resolving relative file names,
 * plus an indentation depth and a silent flag that together shape output to the command log, and a
 * success flag. Write formats messages with the invariant culture and forwards them at the current
 * depth with normal verbosity. Indent and Unindent change the depth by one.
 */
using System;
using System.IO;
using Brejc.Common.Misc;

namespace Maperitive
{
	/// <summary>
	/// Context for executing a command.
	/// </summary>
	public class CommandExecutionContext
	{
		private string baseDirectory;
		private int depth;
		private bool executedSuccessfully;
		private readonly ICommandLog log;
		private bool silent;

		public CommandExecutionContext(ICommandLog log)
		{
			this.log = log;
			// Captured once at construction, so a later change to the process current directory
			// does not affect it.
			this.baseDirectory = Environment.CurrentDirectory;
		}

		public string BaseDirectory
		{
			get
			{
				return this.baseDirectory;
			}
			set
			{
				this.baseDirectory = value;
			}
		}

		public int Depth
		{
			get
			{
				return this.depth;
			}
			set
			{
				this.depth = value;
			}
		}

		public bool ExecutedSuccessfully
		{
			get
			{
				return this.executedSuccessfully;
			}
			set
			{
				this.executedSuccessfully = value;
			}
		}

		public bool Silent
		{
			get
			{
				return this.silent;
			}
			set
			{
				this.silent = value;
			}
		}			

		public string ConvertToFullPath(string fileName)
		{
			// Rooted paths pass through unchanged. A relative 'a.osm' with base '/home/x' becomes
			// '/home/x/a.osm'.
			if (Path.IsPathRooted(fileName))
			{
				return fileName;
			}
			return Path.Combine(this.baseDirectory, fileName);
		}

		public void NewLine()
		{
			this.Write(Environment.NewLine);
		}

		public void Indent()
		{
			this.depth++;
		}

		public void Unindent()
		{
			this.depth--;
		}

		public void Write(string message, params object[] args)
		{
			// The silent flag suppresses every message, including NewLine, which goes through
			// Write.
			if (this.silent)
			{
				return;
			}
			this.log.Write(this.depth, Brejc.Common.Tasks.TaskReportVerbosityLevel.Normal, string.Format(System.Globalization.CultureInfo.InvariantCulture, message, args));
		}
	}
}
