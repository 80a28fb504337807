/*
 * Defines the console's command-line grammar: each of the four options lists its aliases separated
 * by '|' and writes its value into Settings through a lambda, and any other argument becomes a
 * script path.
 */
using System;

using Maperitive.CommandLine;

namespace Maperitive.Console
{
    public class ConsoleCommandLineParser : CommandLineParserBase
    {
        public ConsoleCommandLineParser()
        {
            AddOption("-?|-h|-help", "Displays this help message.", x => Settings.ShowHelp = x);
            AddOption("-defscr|-defaultscript", "Specifies whether to run the default script or not. The default script will not be run unless specified.", x => Settings.RunDefaultScript = x);
            AddOption("-vw|-viewwidth", "Specifies the width of the map view (in pixels). The default width is 1000 pixels.", x => Settings.ViewWidth = x);                       
            AddOption("-vh|-viewheight", "Specifies the height of the map view (in pixels). The default height is 1000 pixels.", x => Settings.ViewHeight = x);            
            ReportErrorOnAnyOtherOptions("-");
            // Each argument not taken by an option is appended to Settings.Scripts in command-line
            // order, and the shell later runs the scripts in that same order.
            CustomOptionMatch(x => { Settings.Scripts.Add(x); return true; });
        }
    }
}
