/*
 * Splits a command line into whitespace-separated arguments, keeping double-quoted runs inside one
 * argument and stripping a surrounding quote pair. Each public method resets the shared text,
 * cursor and argument list, then moves the cursor forward through FindNextArgumentStart and
 * FindArgumentEnd. The first token is the command alias: ExtractArgs returns the tokens after it,
 * and ExtractAsSingleArg returns everything after it as one trimmed string. Because these fields
 * are shared, one instance cannot run two parses at once.
 */
using System;
using System.Collections.Generic;
using Brejc.Common.Commands;

namespace Maperitive
{
	public class CommandArgsExtractor
	{
		/// <summary>
		/// Reused across calls and cleared at the start of each parse.
		/// </summary>
		private List<string> args = new List<string>();
		private string commandText;
		private int cursor = 0;

		public string ExtractCommandAlias(string commandText)
		{
			this.ExtractArgsPrivate(commandText);
			if (this.args.Count > 0)
			{
				return this.args[0];
			}
			return null;
		}

		public IList<string> ExtractArgs(string commandText)
		{
			this.ExtractArgsPrivate(commandText);
			if (this.args.Count > 0)
			{
				this.args.RemoveAt(0); // remove the alias part
			}
			// The returned list is the extractor's own field, so a later call on this instance
			// clears and refills it.
			return this.args;
		}

		/// <summary>
		/// Extracts the given command text as a single argument, merging everything after the alias into one argument.
		/// </summary>
		/// <param name="commandText"></param>
		/// <returns></returns>
		public string ExtractAsSingleArg(string commandText)
		{
			this.commandText = commandText;
			this.cursor = 0;
			this.args.Clear();
			string nextArg = this.ExtractNextArg();
			// The ExtractNextArg call above only moves the cursor past the alias, and its token is
			// discarded. For example, 'cmd  "a b"' gives '"a b"' here, and the quotes are then
			// removed to give 'a b'.
			nextArg = RemainingCommandText;
			if (nextArg != null && nextArg.StartsWith("\"", StringComparison.Ordinal) && nextArg.EndsWith("\"", StringComparison.Ordinal))
			{
				nextArg = nextArg.Substring(1, nextArg.Length - 2);
			}
			return nextArg;
		}

		protected string RemainingCommandText
		{
			get
			{
				// Moves the cursor past whitespace as a side effect and returns null when only
				// whitespace remains.
				if (!this.FindNextArgumentStart())
				{
					return null;
				}
				return this.commandText.Substring(this.cursor).Trim();
			}
		}

		private void ExtractArgsPrivate(string commandText)
		{
			this.commandText = commandText;
			this.cursor = 0;
			this.args.Clear();
			while (true)
			{
				string nextArg = this.ExtractNextArg();
				if (nextArg == null)
				{
					return;
				}
				this.args.Add(nextArg);
			}
		}

		private string ExtractNextArg()
		{
			if (!this.FindNextArgumentStart())
			{
				return null;
			}
			int startArgPos = this.cursor;
			this.FindArgumentEnd();
			return ExtractArg(startArgPos);
		}

		private bool FindNextArgumentStart()
		{
			while (this.cursor < this.commandText.Length)
			{
				if (!char.IsWhiteSpace(this.commandText, this.cursor))
				{
					break;
				}
				this.cursor++;
			}
			return (this.cursor < this.commandText.Length);
		}

		private void FindArgumentEnd()
		{
			bool insideQuotes = false;
			while (true)
			{
				// Reaching the end of the text inside an open quote is a parse error. Otherwise
				// the end of the text ends the argument.
				if (this.cursor >= this.commandText.Length)
				{
					if (insideQuotes)
					{
						throw new CommandParsingException("Missing end quotes");
					}
					return;
				}
				char c = this.commandText[this.cursor];
				// A quote switches quoting but stays part of the token. Whitespace ends the token
				// only outside quotes, so 'a"b c"d' is one token.
				if (c == '"')
				{
					insideQuotes = !insideQuotes;
				}
				if (!insideQuotes && char.IsWhiteSpace(this.commandText, this.cursor))
				{
					return;
				}
				this.cursor++;
			}
		}

		private string ExtractArg(int startCursor)
		{
			int startArgPos = startCursor;
			int endArgPos = this.cursor;
			// Stripping depends only on a leading quote and drops the last character with it. '"a
			// b"' (cursor 0 to 5) yields substring(1, 3) = 'a b', while 'x"a b"' keeps its quotes.
			if (this.commandText[startArgPos] == '"')
			{
				startArgPos++;
				endArgPos--;
			}

			return this.commandText.Substring(startArgPos, endArgPos - startArgPos);
		}
	}
}
