/*
 * Writes the names of installed font families, optionally only those whose name contains the
 * filter text. Both the name and the filter are lowercased with the invariant culture, so matching
 * ignores case. A null or empty filter lists every family.
 */
using System;
using Brejc.Common.Commands;
using Brejc.Common.Tasks;
using System.ComponentModel;
using System.Drawing;
using Brejc.Common;

namespace Maperitive.Commands
{
    [UserCommand(Alias = CommandAlias, Description = "displays a list of all fonts installed on the computer")]
    public class ListFontsCommand : UserCommandBase
    {
        public const string CommandAlias = "list-fonts";

        [UserCommandArgument(Name = "filter", Description = "font name filter", Optional = true)]
        public string Filter { get; set; }

        public override void Execute(ITaskExecutionContext context)
        {
            string loweredFilter = null;
            if (this.Filter != null)
            {
                loweredFilter = this.Filter.ToLowerInvariant();
            }
            foreach (FontFamily font in FontFamily.Families)
            {
                // For example, the filter "ARI" matches "Arial", because both sides are compared
                // in lowercase.
                if (String.IsNullOrEmpty(loweredFilter) || font.Name.ToLowerInvariant().Contains(loweredFilter))
                {
                    context.Write(font.Name);
                }
            }
        }
    }
}
