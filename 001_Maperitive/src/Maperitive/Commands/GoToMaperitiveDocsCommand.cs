/*
 * Opens the "default.html" documentation page in a new browser window through the documentation
 * browsing service. This happens regardless of whether the command is run interactively or from a
 * script.
 */
using Brejc.Common.Commands;
using Brejc.Common.Tasks;
using Maperitive.Services;

#pragma warning disable 1591

namespace Maperitive.Commands
{
    [UserCommand(Alias = CommandAlias, Description = "navigates to Maperitive documentation pages in the browser")]
    public class GoToMaperitiveDocsCommand : UserCommandBase
    {
        public const string CommandAlias = "go-docs";
        private readonly IDocumentationBrowsing documentationBrowsing;

        public GoToMaperitiveDocsCommand(IDocumentationBrowsing documentationBrowsing)
        {
            this.documentationBrowsing = documentationBrowsing;
        }

        public override void Execute(ITaskExecutionContext context)
        {
            this.documentationBrowsing.OpenDocPage("default.html", openInNewWindow: true);
        }
    }
}
