// Text descriptions of commands for help-commands: one line per command, or a detailed one for a single command.
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using Brejc.Common.Commands;

namespace Maperitive.Commands
{
    public interface IOneLinerHumanReadableCommandDescriptor
    {
        string DescribeCommand(ICommandInfo commandInfo);
    }

    public interface IDetailedHumanReadableCommandDescriptor
    {
        string DescribeCommand(ICommandInfo commandInfo);
    }

    public class OneLinerHumanReadableCommandDescriptor : IOneLinerHumanReadableCommandDescriptor
    {
        public string DescribeCommand(ICommandInfo commandInfo)
        {
            // Joins every alias with a comma and a space ahead of the description: aliases "a" and
            // "b" with description "Does x" give "a, b: Does x". The result ends without a line
            // break.
            return string.Format(CultureInfo.InvariantCulture, "{0}: {1}", string.Join(", ", commandInfo.Aliases), commandInfo.Description);
        }
    }

    public class DetailedHumanReadableCommandDescriptor : IDetailedHumanReadableCommandDescriptor
    {
        public string DescribeCommand(ICommandInfo commandInfo)
        {
            StringBuilder text = new StringBuilder();
            text.AppendFormat(CultureInfo.InvariantCulture, "{0}: {1}", string.Join(", ", commandInfo.Aliases), commandInfo.Description);

            // Copies the visible arguments into a list so their count can be checked before the
            // loop. Arguments that are not visible never appear in the text.
            List<ICommandArgumentInfo> arguments = new List<ICommandArgumentInfo>(commandInfo.VisibleArguments);
            if (arguments.Count == 0)
            {
                text.AppendLine();
                text.Append("The command has no parameters.");
            }
            else
            {
                // Each line break is appended before its line rather than after it, so the
                // finished text never ends with a newline.
                text.AppendLine();
                text.Append("Parameters:");
                foreach (ICommandArgumentInfo argument in arguments)
                {
                    text.AppendLine();
                    text.Append("   ");
                    // An anonymous argument has no name to print, so a placeholder stands in for
                    // it. One argument can carry both marks, always in the order "(default)" then
                    // "(optional)".
                    text.Append(argument.IsAnonymous ? "(anonymous)" : argument.ArgumentName);
                    if (argument.IsDefault)
                    {
                        text.Append(" (default)");
                    }

                    if (argument.IsOptional)
                    {
                        text.Append(" (optional)");
                    }

                    text.Append(": ");
                    text.Append(argument.Description);
                }
            }

            if (commandInfo.HelpLink != null)
            {
                text.AppendLine();
                // Only the link value goes into the path: HelpLink "x" gives "Documentation:
                // Commands/x.html". No documentation line is written when HelpLink is null.
                text.AppendFormat(CultureInfo.InvariantCulture, "Documentation: Commands/{0}.html", commandInfo.HelpLink);
            }

            return text.ToString();
        }
    }
}
