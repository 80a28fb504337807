/*
 * A background task that asks the temporary file storage to delete entries older than MaxAge.
 */
using System;
using Brejc.Common.FileSystem;
using Brejc.Common.Tasks;

namespace Maperitive.Processing.Tasks
{
    public class DeleteTempFilesTask : TaskBase
    {
        private readonly ITemporaryFileStorage temporaryFileStorage;
        /// <summary>
        /// Defaults to seven days. A larger value keeps temporary files longer.
        /// </summary>
        private TimeSpan maxAge = TimeSpan.FromDays(7);

        public DeleteTempFilesTask(ITemporaryFileStorage temporaryFileStorage)
        {
            this.temporaryFileStorage = temporaryFileStorage;
        }

        public TimeSpan MaxAge
        {
            get
            {
                return this.maxAge;
            }
            set
            {
                this.maxAge = value;
            }
        }

        public override TaskType TaskType
        {
            get
            {
                return TaskType.Background;
            }
        }

        public override string Title
        {
            get
            {
                return "DeleteTempFilesTask";
            }
        }

        /// <summary>
        /// TaskSensitiveExecutorFactory routes background tasks before it consults
        /// RequiresUserInput, so that factory never reaches this method.
        /// </summary>
        public override bool RequiresUserInput()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// The context is not used here: no progress is reported and ShouldAbort is not checked
        /// during deletion.
        /// </summary>
        public override void ExecuteTask(ITaskExecutionContext context)
        {
            this.temporaryFileStorage.DeleteOldStuff(this.maxAge);
        }
    }
}
