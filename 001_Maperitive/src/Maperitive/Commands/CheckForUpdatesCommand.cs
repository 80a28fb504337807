/*
 * Implements the check-updates command. It creates a check-for-updates task, marks it with
 * CheckAlways and starts it through an executor obtained from the task-sensitive executor factory.
 */
using Brejc.Common.Commands;
using Brejc.Common.Tasks;
using Maperitive.Processing;
using Maperitive.Processing.Tasks;
using Maperitive.Updating;

namespace Maperitive.Commands
{
	[UserCommand(Alias = CheckForUpdatesCommand.CommandAlias, Description="checks for new updates in Maperitive software")]
	public class CheckForUpdatesCommand : UserCommandBase
	{
		public const string CommandAlias = "check-updates";

		private readonly ITaskFactory taskFactory;
		private readonly ITaskSensitiveExecutorFactory taskExecutorFactory;

		public CheckForUpdatesCommand(ITaskFactory taskFactory, ITaskSensitiveExecutorFactory taskExecutorFactory)
		{
			this.taskFactory = taskFactory;
			this.taskExecutorFactory = taskExecutorFactory;
		}

		public override void Execute(ITaskExecutionContext context)
		{
			// In a non-interactive context the command returns at once, and no task is created.
			if (!context.IsInteractive)
			{
				return;
			}
			CheckForUpdatesTask task = this.taskFactory.CreateCheckForUpdatesTask();
			task.CheckAlways = true;
			ITaskExecutor executor = this.taskExecutorFactory.CreateExecutorForTask(task, true);
			// BeginTask starts the task; Execute does not read any result from it.
			executor.BeginTask(task);
		}
	}
}
