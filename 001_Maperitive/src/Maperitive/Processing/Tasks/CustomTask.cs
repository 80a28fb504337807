// A task made on the spot from a delegate (e.g. writing "READY" after the start-up scripts).
using System;
using Brejc.Common.Tasks;

namespace Maperitive.Processing.Tasks
{
    /// <summary>
    /// A task whose type, title and need for user input are all fixed by the constructor arguments.
    /// Its work is only the call to the given delegate.
    /// </summary>
    public class CustomTask : TaskBase
    {
        private readonly TaskType taskType;
        private readonly string title;
        private readonly bool requiresUserInput;
        private readonly Action<ITaskExecutionContext> action;

        public CustomTask(TaskType taskType, string title, bool requiresUserInput, Action<ITaskExecutionContext> action)
        {
            this.taskType = taskType;
            this.title = title;
            this.requiresUserInput = requiresUserInput;
            this.action = action;
        }

        public override TaskType TaskType
        {
            get { return this.taskType; }
        }

        public override string Title
        {
            get { return this.title; }
        }

        public override bool RequiresUserInput()
        {
            return this.requiresUserInput;
        }

        public override void ExecuteTask(ITaskExecutionContext context)
        {
            // The delegate gets the same context the task was run with. Any exception it throws
            // goes to the caller unchanged, since nothing here catches it.
            this.action(context);
        }
    }
}
