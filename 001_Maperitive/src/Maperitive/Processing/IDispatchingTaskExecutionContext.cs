// A task execution context that passes every call to the context registered for the calling thread.
using Brejc.Common.Tasks;

namespace Maperitive.Processing
{
    /// <summary>
    /// Every call made through this context goes to whichever context the calling thread
    /// registered.
    /// </summary>
    public interface IDispatchingTaskExecutionContext : ITaskExecutionContext
    {
        void RegisterContextForThisThread(ITaskExecutionContext context);

        /// <summary>
        /// Removes only the calling thread's registration.
        /// </summary>
        void RemoveContextForThisThread();
    }
}
