/*
 * Produces command-line help text from the executable name and an exception describing the error.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace Maperitive.CommandLine
{
    public interface ICommandLineHelp
    {
        [SuppressMessage("Microsoft.Naming", "CA1716:IdentifiersShouldNotMatchKeywords", MessageId = "Error")]
        string GetCommandLineHelp(string applicationExeName, Exception error);
    }
}
