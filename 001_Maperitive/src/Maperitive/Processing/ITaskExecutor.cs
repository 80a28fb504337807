namespace Maperitive.Processing
{
    /// <summary>
    /// Executes the commands in a set manner depending of their 
    /// <see cref="TaskType"/>. <see cref="TaskType.Interactive"/> and
    /// <see cref="TaskType.Background"/> commands get executed on a dedicated thread.
    /// </summary>
    public interface ITaskExecutor
    {
        /// <summary>
        /// Begins the task.
        /// </summary>
        /// <param name="task">The task.</param>
        void BeginTask(ITask task);
    }
}
