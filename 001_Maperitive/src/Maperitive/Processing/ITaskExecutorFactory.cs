// The typed factory for task executors; the container implements it (AddFactory<ITaskExecutorFactory>).
using Brejc.Common.Misc;

namespace Maperitive.Processing
{
    public interface ITaskExecutorFactory : IFactory
    {
        T GetBackgroundTaskExecutor<T>();

        T GetInlineTaskExecutor<T>();

        T GetTaskExecutionPresenter<T>();

        /// <summary>
        /// This getter is not generic because callers set CallDepth on the result, which is an
        /// IAsynchronousCommandLogTaskExecutor member.
        /// </summary>
        IAsynchronousCommandLogTaskExecutor GetAsynchronousCommandLogTaskExecutor();
    }
}
