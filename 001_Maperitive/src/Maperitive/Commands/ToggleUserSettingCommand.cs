/*
 * Implements the toggle-setting command, which flips a boolean user setting. The setting must
 * exist and its schema descriptor must use the boolean type handler. The new value is written back
 * and echoed.
 */
using Brejc.Common.Commands;
using Brejc.Common.Props;
using Brejc.Common.Props.PropertyTypes;
using Brejc.Common.Tasks;

namespace Maperitive.Commands
{
	[UserCommand(Alias = ToggleUserSettingCommand.CommandAlias, Description="toggles a user setting")]
	public class ToggleUserSettingCommand : UserCommandBase
	{
		public const string CommandAlias = "toggle-setting";

		private readonly IUserSettings userSettings;
		
		public ToggleUserSettingCommand(IUserSettings userSettings)
		{
			this.userSettings = userSettings;
		}

		[UserCommandArgument(Description="setting name")]
		public string Name { get; set; }

		public override void Execute(ITaskExecutionContext context)
		{	
			if (!this.userSettings.HasProperty(this.Name))
			{
				throw new CommandExecutionException("User setting '{0}' does not exist", this.Name);
			}

			// The handler's exact type is compared, so a handler derived from BoolTypeHandler is
			// also rejected.
			if (this.userSettings.Schema.GetPropertyDescriptor(this.Name).TypeHandler.GetType() != typeof(BoolTypeHandler))
			{
				throw new CommandExecutionException("User setting '{0}' is not toggable, it has to be a boolean setting", this.Name);
			}

			// The cast to bool relies on the handler check above.
			bool value = !(bool)this.userSettings.GetValue(this.Name);
			this.userSettings.SetValue(this.Name, value);

			context.Write("Setting user setting '{0}' value to {1}", this.Name, value);
		}
	}
}
