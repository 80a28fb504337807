// Stand-in for the missing Brejc.Common library: typed factories and the lease that hands a factory's product back.
using System;

namespace Brejc.Common.Misc
{
    public interface IFactory
    {
        void Destroy(object component);
    }

    public class FactoryLease<T> : IDisposable
    {
        private readonly T obj;
        private readonly Action<T> destroyAction;

        public FactoryLease(T obj, IFactory factory)
            : this(obj, x => factory.Destroy(x))
        {
        }

        public FactoryLease(T obj, Action<T> destroyAction)
        {
            this.obj = obj;
            this.destroyAction = destroyAction;
        }

        public T Obj
        {
            get { return this.obj; }
        }

        public void Dispose()
        {
            if (this.obj != null)
            {
                this.destroyAction(this.obj);
            }
        }
    }
}
