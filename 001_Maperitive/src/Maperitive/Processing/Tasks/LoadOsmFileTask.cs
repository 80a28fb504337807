/*
 * Abstract base for OSM file loading tasks. It fixes the asynchronous task type, the title and the
 * no-user-input answer, and subclasses supply the loading itself.
 */
using Brejc.Common.Tasks;

namespace Maperitive.Processing.Tasks
{
    public abstract class LoadOsmFileTask : TaskBase
    {
        public override TaskType TaskType
        {
            get
            {
                return TaskType.Asynchronous;
            }
        }

        public override string Title
        {
            get
            {
                return "Loading OSM File";
            }
        }

        public override bool RequiresUserInput()
        {
            return false;
        }
    }
}
