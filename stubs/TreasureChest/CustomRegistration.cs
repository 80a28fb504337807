// Stand-in for the missing TreasureChest container: the fluent builders behind IChestFilling.AddCustom.
using System;
using System.Collections.Generic;
using System.Linq;

namespace TreasureChest
{
    public class CustomRegistration
    {
        private readonly Chest chest;

        internal CustomRegistration(Chest chest)
        {
            this.chest = chest;
        }

        public ServiceRegistrationBuilder<T> Service<T>()
        {
            ServiceRegistration registration = this.chest.Register(Chest.ImplementationOf(typeof(T)), new SingletonLifestyle(this.chest), typeof(T));
            return new ServiceRegistrationBuilder<T>(this.chest, registration);
        }

        public AllImplementationsRegistration AllImplementationsOf<T>()
        {
            Type serviceType = typeof(T);
            List<ServiceRegistration> registrations = new List<ServiceRegistration>();
            foreach (Type type in this.chest.ReflectionExplorer.FindImplementationsOfTypes(serviceType))
            {
                registrations.Add(this.chest.Register(type, new SingletonLifestyle(this.chest), serviceType, type));
            }

            return new AllImplementationsRegistration(this.chest, registrations);
        }

        public ForEachClassRegistration ForEachClass(Func<Type, bool> predicate)
        {
            return new ForEachClassRegistration(this.chest, predicate);
        }
    }

    public class ServiceRegistrationBuilder<T>
    {
        private readonly Chest chest;
        private readonly ServiceRegistration registration;

        internal ServiceRegistrationBuilder(Chest chest, ServiceRegistration registration)
        {
            this.chest = chest;
            this.registration = registration;
        }

        public IChestFilling Done
        {
            get { return this.chest; }
        }

        public ServiceRegistrationBuilder<T> AlsoRegisterFor<TService>()
        {
            this.registration.ServiceTypes.Add(typeof(TService));
            return this;
        }

        public ServiceRegistrationBuilder<T> ImplementedBy<TImpl>() where TImpl : T
        {
            this.registration.ImplType = typeof(TImpl);
            return this;
        }

        public ServiceRegistrationBuilder<T> Arg(string name, object value)
        {
            this.registration.Args[name] = value;
            return this;
        }

        public ServiceRegistrationBuilder<T> OnCreateDo(Action<T> action)
        {
            this.registration.OnCreateActions.Add(x => action((T)x));
            return this;
        }

        public ServiceRegistrationBuilder<T> OnDestroyDo(Action<T> action)
        {
            this.registration.OnDestroyActions.Add(x => action((T)x));
            return this;
        }

        public ServiceRegistrationBuilder<T> FactoryMethod<TDependency>(Func<TDependency, T> method)
        {
            this.registration.FactoryMethod = c => method((TDependency)c.Resolve(typeof(TDependency), null));
            return this;
        }
    }

    public class AllImplementationsRegistration
    {
        private readonly Chest chest;
        private readonly IList<ServiceRegistration> registrations;

        internal AllImplementationsRegistration(Chest chest, IList<ServiceRegistration> registrations)
        {
            this.chest = chest;
            this.registrations = registrations;
        }

        public IChestFilling Done
        {
            get { return this.chest; }
        }

        public AllImplementationsRegistration WithLifestyle<TLifestyle>() where TLifestyle : LifestyleBase
        {
            foreach (ServiceRegistration registration in this.registrations)
            {
                LifestyleBase lifestyle = (LifestyleBase)Activator.CreateInstance(typeof(TLifestyle), this.chest);
                lifestyle.Initialize(registration);
                registration.RegistrationHandler = lifestyle;
            }

            return this;
        }
    }

    public class ForEachClassRegistration
    {
        private readonly Chest chest;
        private readonly Func<Type, bool> predicate;

        internal ForEachClassRegistration(Chest chest, Func<Type, bool> predicate)
        {
            this.chest = chest;
            this.predicate = predicate;
        }

        public IChestFilling Do(Action<IChestMaster, Type> action)
        {
            foreach (Type type in this.chest.ReflectionExplorer.Classes.Where(this.predicate))
            {
                action(this.chest, type);
            }

            return this.chest;
        }
    }
}
