using System.Diagnostics.CodeAnalysis;
using Brejc.Common.Commands;
using Brejc.Common.Misc;
using Brejc.Common.Tasks;

namespace Maperitive.Commands
{
	/// <summary>
	/// Command for navigating to a web page.
	/// </summary>
	[UserCommand(Alias = CommandAlias, Description = "navigates to a specific URL in the browser")]
	public class GoToUrlCommand : UserCommandBase
	{
		public const string CommandAlias = "go-url";
		private readonly IProgramRunner programRunner;
		
        /// <summary>
        /// Initializes a new instance of the <see cref="GoToUrlCommand"/> class.
        /// </summary>
        /// <param name="programRunner">The program runner.</param>
        public GoToUrlCommand(IProgramRunner programRunner)
        {
            this.programRunner = programRunner;
        }
		
		/// <summary>
		/// Gets or sets the URL.
		/// </summary>
		/// <value>The URL.</value>
		[SuppressMessage("Microsoft.Design", "CA1056:UriPropertiesShouldNotBeStrings")]
		[UserCommandArgument(Name = "url", Description = "URL")]
		public string Url { get; set; }
		
		/// <inheritdoc />
		public override void Execute(ITaskExecutionContext context)
		{
            // Non-interactive runs return without launching anything and without logging.
            if (!context.IsInteractive)
            {
                // We don't want do show a browser when generating tiles for a server.
                return;
            }

            // A launch failure is logged as an error rather than rethrown, so the command itself
            // does not fail.
            try
            {
                this.programRunner.Launch(this.Url);
            }
            catch (ProgramRunnerException e)
            {
                // The reported message comes from the inner exception.
                context.LogError("Could not open the Web browser: {0}", e.InnerException.Message);
            }
		}
	}
}
