// Stand-in for the missing Karta map engine: the base of map tasks, and the marker of scripting parameter descriptions.
using System;
using Brejc.Common.Tasks;

namespace Karta
{
    public abstract class KartaTaskBase : TaskBase
    {
        public override bool RequiresUserInput()
        {
            return false;
        }
    }

    public interface IParameterInfo
    {
    }
}
