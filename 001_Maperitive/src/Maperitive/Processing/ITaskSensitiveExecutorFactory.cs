// Picks the executor that suits a task (its type and whether it needs the user).
using Brejc.Common.Tasks;

namespace Maperitive.Processing
{
    public interface ITaskSensitiveExecutorFactory
    {
        /// <summary>
        /// When headlessMode is true, a non-background task that requires user input makes this
        /// throw InvalidOperationException instead of returning an executor.
        /// </summary>
        ITaskExecutor CreateExecutorForTask(ITask forTask, bool headlessMode);
    }
}
