/*
 * Makes the named DEM source the active one in the registry. A DemException from the registry is
 * rethrown as a command error with the same message. The confirmation is written only when the
 * switch succeeded.
 */
using Brejc.Common.Commands;
using Brejc.Common.Tasks;
using Brejc.DemLibrary;

namespace Maperitive.Commands
{
    [UserCommand(Alias = CommandAlias, Description = "sets the DEM source to use")]
    public class SetDemSourceCommand : UserCommandBase
    {
        public const string CommandAlias = "set-dem-source";
        private readonly IDemSourcesRegistry demSourcesRegistry;

        public SetDemSourceCommand(IDemSourcesRegistry demSourcesRegistry)
        {
            this.demSourcesRegistry = demSourcesRegistry;
        }

        /// <summary>
        /// Required argument, passed as it stands to SetActiveSource.
        /// </summary>
        [UserCommandArgument(Name = "name", Description = "DEM source name", Optional = false)]
        public string DemSourceId { get; set; }

        public override void Execute(ITaskExecutionContext context)
        {
            try
            {
                this.demSourcesRegistry.SetActiveSource(this.DemSourceId);
            }
            catch (DemException ex)
            {
                throw new CommandExecutionException(ex.Message);
            }
            context.Write("The DEM source has been set.");
        }
    }
}
