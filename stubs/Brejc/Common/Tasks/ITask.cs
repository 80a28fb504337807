// Stand-in for the missing Brejc.Common library: tasks, their kinds and their executors.
namespace Brejc.Common.Tasks
{
    /// <summary>How a task is run.</summary>
    public enum TaskType
    {
        Background,
        Asynchronous,
        LongRunning,
        UserInterfaceInteractive,
        ScriptOperation,
    }

    public interface ITask
    {
        TaskType TaskType { get; }

        string Title { get; }

        bool RequiresUserInput();

        void ExecuteTask(ITaskExecutionContext context);

        void AfterSuccess(ITaskExecutionContext context, bool runningInsideScript);

        void AfterFailure(ITaskExecutionContext context);

        void AfterAbortion(ITaskExecutionContext context);
    }

    public abstract class TaskBase : ITask
    {
        public abstract TaskType TaskType { get; }

        public abstract string Title { get; }

        public abstract bool RequiresUserInput();

        public abstract void ExecuteTask(ITaskExecutionContext context);

        public virtual void AfterSuccess(ITaskExecutionContext context, bool runningInsideScript)
        {
        }

        public virtual void AfterFailure(ITaskExecutionContext context)
        {
        }

        public virtual void AfterAbortion(ITaskExecutionContext context)
        {
        }
    }

    public interface ITaskExecutor
    {
        void BeginTask(ITask task);
    }
}
