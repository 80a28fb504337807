// Stand-in for the missing TreasureChest container: lifestyles, the registration handlers that hand out instances.
using System.Collections.Generic;

namespace TreasureChest
{
    public abstract class LifestyleBase
    {
        private readonly Chest chest;
        private ServiceRegistration registration;

        protected LifestyleBase(IChestMaster chest)
        {
            this.chest = (Chest)chest;
        }

        internal Chest Chest
        {
            get { return this.chest; }
        }

        internal ServiceRegistration Registration
        {
            get { return this.registration; }
        }

        public void Initialize(ServiceRegistration registration)
        {
            this.registration = registration;
        }

        internal abstract object Fetch(IDictionary<string, object> args);
    }

    public class TransientLifestyle : LifestyleBase
    {
        public TransientLifestyle(IChestMaster chest)
            : base(chest)
        {
        }

        internal override object Fetch(IDictionary<string, object> args)
        {
            object instance = this.Chest.Build(this.Registration, args);
            this.Chest.TrackTransient(instance, this);
            return instance;
        }

        internal void Return(object instance)
        {
            this.Chest.Destroy(this.Registration, instance);
        }
    }

    public class SingletonLifestyle : LifestyleBase
    {
        private readonly object syncRoot = new object();
        private bool created;
        private object instance;

        public SingletonLifestyle(IChestMaster chest)
            : base(chest)
        {
        }

        internal void SetInstance(object instance)
        {
            this.instance = instance;
            this.created = true;
        }

        internal override object Fetch(IDictionary<string, object> args)
        {
            lock (this.syncRoot)
            {
                if (!this.created)
                {
                    this.instance = this.Chest.Build(this.Registration, args);
                    this.created = true;
                    this.Chest.TrackSingleton(this.Registration, this.instance);
                }

                return this.instance;
            }
        }
    }
}
