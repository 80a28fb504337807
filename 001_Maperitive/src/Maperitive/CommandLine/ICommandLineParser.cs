/*
 * Parses command-line arguments into CommandLineSettings using a list of option matchers; explicit
 * matchers also expose an option specifier and description text.
 */
using System.Collections.Generic;

namespace Maperitive.CommandLine
{
    public interface ICommandLineParser
    {
        IList<IOptionMatching> Options { get; }

        CommandLineSettings Parse(IEnumerable<string> args);
    }

    public interface IOptionMatching
    {
        bool IsMatch(string argument);
    }

    public interface IExplicitOptionMatching : IOptionMatching
    {
        string OptionSpecifier { get; }

        string OptionDescription { get; }
    }
}
