using Brejc.Common.Tasks;

namespace Maperitive.Processing
{
    /// <summary>
    /// An interface that defines the methods that each command task must implement.
    /// </summary>
    public interface ITask
    {
        /// <summary>
        /// Gets the type of the task.
        /// </summary>
        /// <value>The type of the task.</value>
        TaskType TaskType { get; }

        /// <summary>
        /// Gets the task title.
        /// </summary>
        /// <value>The task title.</value>
        string Title { get; }

        /// <summary>
        /// Executes the task.
        /// </summary>
        /// <param name="context">Context.</param>
        void Execute(ITaskExecutionContext context);
    }
}
