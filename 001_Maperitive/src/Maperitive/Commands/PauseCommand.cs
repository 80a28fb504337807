/*
 * Waits for a set number of milliseconds as a task, writing the period and then waiting through
 * the task context.
 */
using Brejc.Common.Commands;
using Brejc.Common.Tasks;

namespace Maperitive.Commands
{
    /// <summary>
    /// Pause command
    /// </summary>
    [UserCommand(Alias = CommandAlias, Description = "pauses execution for a period")]
    public class PauseCommand : CommandTaskBase
    {
        public const string CommandAlias = "pause";

        /// <summary>
        /// Pause in milliseconds.
        /// </summary>
        private int period = 5000;

        public override string Title
        {
            get { return "Pausing"; }
        }

        [UserCommandArgument(Description = "period (in milliseconds)", Optional = true)]
        public int Period
        {
            get { return period; }
            set { period = value; }
        }

        public override bool RequiresUserInput()
        {
            return false;
        }

        public override void Execute(ITaskExecutionContext context)
        {
            ExecuteTaskInlineOrOutline(context);
        }

        public override void ExecuteTask(ITaskExecutionContext context)
        {
            context.Write("Pausing for {0} ms", this.period);
            // The period is converted to a TimeSpan, so 1500 becomes a 1.5-second wait.
            context.Wait(System.TimeSpan.FromMilliseconds(this.period));
        }
    }
}
