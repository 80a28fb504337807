namespace Maperitive.Processing
{
    /// <summary>
    /// Types of the task.
    /// </summary>
    public enum TaskType
    {
        /// <summary>
        /// Use for commands that take longer to execute and after their execution
        /// modify the user interface. These commands should be executed on a dedicated thread
        /// and cancellable.
        /// </summary>
        Background,
        /// <summary>
        /// Use for commands that take longer to execute but can be executed in the middle of mouse and keyboard event handling
        /// without interfering with the user interaction 
        /// (for example bringing up a dialog leads to strange behavior if done in the middle of mouse or keyboard event handling).
        /// </summary>
        Interactive,
        /// <summary>
        /// Use for commands that should be executed immediately. These commands should also not modify the user interface.
        /// </summary>
        Inline
    }
}
