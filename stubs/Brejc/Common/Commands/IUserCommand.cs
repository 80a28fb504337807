// Stand-in for the missing Brejc.Common library: the user command and its base class.
using System.Collections.Generic;
using Brejc.Common.Tasks;

namespace Brejc.Common.Commands
{
    public interface IUserCommand
    {
        void Execute(ITaskExecutionContext context);

        void SetCommandArgumentValues(IDictionary<string, object> argumentValues);
    }

    public abstract class UserCommandBase : IUserCommand
    {
        public abstract void Execute(ITaskExecutionContext context);

        /// <summary>The parser has set the argument properties already; a command may override this to see the values by name.</summary>
        public virtual void SetCommandArgumentValues(IDictionary<string, object> argumentValues)
        {
        }
    }
}
