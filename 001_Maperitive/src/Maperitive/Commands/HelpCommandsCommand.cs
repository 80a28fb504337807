/*
 * Lists the user commands known to the command parser, leaving out hidden ones and, when a filter
 * is given, keeping only commands that have an alias containing the filter text, ignoring case.
 * Execute calls ListCommands and chooses the output by how many commands match: several give one
 * summary line each, exactly one gives that command's detailed description, and none gives a short
 * message. ListCommands returns the matches sorted by their first alias.
 */
using System;
using System.Collections.Generic;
using Brejc.Common.Commands;
using Brejc.Common.Tasks;

namespace Maperitive.Commands
{
    /// <summary>
	/// Command for displaying a list of available commands.
	/// </summary>
	[UserCommand(Alias = CommandAlias, Description = "displays a list of all Maperitive commands")]
	public class HelpCommandsCommand : UserCommandBase
	{
		/// <summary>
		/// Alias for this command.
		/// </summary>
		public const string CommandAlias = "help-commands";

		private readonly ICommandParser commandParser;
		private readonly IOneLinerHumanReadableCommandDescriptor oneLinerHumanReadableCommandDescriptor;
		private readonly IDetailedHumanReadableCommandDescriptor detailedHumanReadableCommandDescriptor;

	    /// <summary>
	    /// Initializes a new instance of the <see cref="HelpCommandsCommand"/> class.
	    /// </summary>
	    /// <param name="commandParser">The command parser.</param>
	    /// <param name="oneLinerHumanReadableCommandDescriptor">The one-liner human-readable command descriptor.</param>
	    /// <param name="detailedHumanReadableCommandDescriptor">The detailed human-readabled command descriptor.</param>
	    public HelpCommandsCommand(ICommandParser commandParser, IOneLinerHumanReadableCommandDescriptor oneLinerHumanReadableCommandDescriptor, IDetailedHumanReadableCommandDescriptor detailedHumanReadableCommandDescriptor)
		{
			this.commandParser = commandParser;
			this.oneLinerHumanReadableCommandDescriptor = oneLinerHumanReadableCommandDescriptor;
			this.detailedHumanReadableCommandDescriptor = detailedHumanReadableCommandDescriptor;
		}

	    /// <summary>
	    /// Gets or sets the filter.
	    /// </summary>
	    /// <value>The filter.</value>
		[UserCommandArgument(Name = "filter", Description = "command name filter", Optional = true)]
		public string Filter { get; set; }

		/// <inheritdoc />
		public override void Execute(ITaskExecutionContext context)
		{
            var commandInfos = this.ListCommands();
			// The result count picks the descriptor, so a filter that narrows the list to a single
			// command shows that command's full help instead of a one-line summary.
			if (commandInfos.Count > 1)
			{
                foreach (var commandInfo in commandInfos)
                {
                    context.Write(this.oneLinerHumanReadableCommandDescriptor.DescribeCommand(commandInfo));
                }
			}
            else if (commandInfos.Count == 1)
            {
                context.Write(this.detailedHumanReadableCommandDescriptor.DescribeCommand(commandInfos[0]));
            }
			else
			{
                context.Write("There are no matching commands.");
			}
		}
		
        /// <summary>
        /// Lists the command information.
        /// </summary>
        /// <returns>List of all command information.</returns>
        public IList<ICommandInfo> ListCommands()
        {
            var commandInfos = new List<ICommandInfo>();
            // A null filter means every visible command is listed. The filter is lowercased once
            // here, so each comparison below only has to lowercase the alias.
            string commandFilter = null;
            if (this.Filter != null)
            {
                commandFilter = this.Filter.ToLowerInvariant();
            }

            foreach (var type in this.commandParser.CommandTypes)
            {
                var commandInfo = new CommandInfo(type);
                // Hidden commands are skipped before filtering, so they never appear, even when
                // the filter matches one of their aliases exactly.
                if (commandInfo.Hidden)
                {
                    continue;
                }
                if (commandFilter != null)
                {
                    // Matching is a substring test, so the filter "list" matches a command aliased
                    // list-sources. The break adds a command at most once, even if several of its
                    // aliases contain the filter.
                    foreach (var alias in commandInfo.Aliases)
                    {
                        if (alias.ToLowerInvariant().Contains(commandFilter))
                        {
                            commandInfos.Add(commandInfo);
                            break;
                        }
                    }
                }
                else
                {
                    commandInfos.Add(commandInfo);
                }
            }
            // Sorting reads Aliases[0], so every listed command needs at least one alias. Case is
            // ignored so that upper- and lowercase aliases interleave alphabetically.
            commandInfos.Sort((a, b) => string.Compare(a.Aliases[0], b.Aliases[0], StringComparison.OrdinalIgnoreCase));
            return commandInfos;
        }
	}
}
