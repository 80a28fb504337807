// A task that runs its child tasks one after another, stopping at the first failure or abort.
using System.Collections.Generic;
using Brejc.Common.Tasks;

namespace Maperitive.Processing.Tasks
{
    /// <summary>
    /// Runs its children in the order they were added, all on one context. A child that throws gets
    /// AfterFailure and the exception is rethrown. A child after which an abort is requested gets
    /// AfterAbortion. Any other child gets AfterSuccess. In both stopping cases the remaining
    /// children never start.
    /// </summary>
    public class TaskSequence : TaskBase
    {
        private readonly List<ITask> tasks = new List<ITask>();

        public override TaskType TaskType
        {
            get { return TaskType.Asynchronous; }
        }

        public override string Title
        {
            // An empty sequence shows the fixed title. Otherwise it borrows the first child's
            // title.
            get { return this.tasks.Count > 0 ? this.tasks[0].Title : "Task Sequence"; }
        }

        public void AddTask(ITask task)
        {
            this.tasks.Add(task);
        }

        public override bool RequiresUserInput()
        {
            // True if any child needs input. An empty sequence gives false.
            return this.tasks.Exists(t => t.RequiresUserInput());
        }

        public override void ExecuteTask(ITaskExecutionContext context)
        {
            foreach (ITask task in this.tasks)
            {
                // An abort requested before a child starts skips it, and it gets no After call at
                // all.
                if (context.ShouldAbort)
                {
                    return;
                }

                try
                {
                    task.ExecuteTask(context);
                }
                catch
                {
                    task.AfterFailure(context);
                    // A bare throw keeps the original stack trace for whoever runs the sequence.
                    throw;
                }

                if (context.ShouldAbort)
                {
                    task.AfterAbortion(context);
                    return;
                }

                task.AfterSuccess(context, true);
            }
        }
    }
}
