// Stand-in for the missing TreasureChest container: a fetched component; disposing it releases a transient.
using System;

namespace TreasureChest
{
    public sealed class Lease<T> : IDisposable
    {
        private readonly T instance;
        private readonly ILeaseReturning chest;

        internal Lease(T instance, ILeaseReturning chest)
        {
            this.instance = instance;
            this.chest = chest;
        }

        public T Instance
        {
            get { return this.instance; }
        }

        public void Dispose()
        {
            this.chest.Return(this.instance);
        }
    }
}
