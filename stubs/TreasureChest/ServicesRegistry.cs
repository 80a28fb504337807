// Stand-in for the missing TreasureChest container: the registrations and the registered assemblies' classes.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace TreasureChest
{
    public class ServicesRegistry
    {
        private readonly List<ServiceRegistration> registrations = new List<ServiceRegistration>();

        public IEnumerable<ServiceRegistration> EnumerateRegistrationsForService(Type serviceType)
        {
            lock (this.registrations)
            {
                return this.registrations.Where(r => r.ServiceTypes.Contains(serviceType)).ToList();
            }
        }

        internal void Add(ServiceRegistration registration)
        {
            lock (this.registrations)
            {
                this.registrations.Add(registration);
            }
        }

        /// <summary>
        /// The registration that serves a single fetch of the service: the last one made.
        /// </summary>
        internal ServiceRegistration FindRegistration(Type serviceType)
        {
            lock (this.registrations)
            {
                return this.registrations.LastOrDefault(r => r.ServiceTypes.Contains(serviceType));
            }
        }
    }

    public class ReflectionExplorer
    {
        private readonly List<Assembly> assemblies = new List<Assembly>();
        private readonly List<Type> classes = new List<Type>();

        /// <summary>
        /// The public concrete classes of the registered assemblies.
        /// </summary>
        internal IList<Type> Classes
        {
            get
            {
                lock (this.classes)
                {
                    return this.classes.ToList();
                }
            }
        }

        public IEnumerable<Type> FindImplementationsOfTypes(Type type)
        {
            return this.Classes.Where(t => type.IsAssignableFrom(t));
        }

        internal void AddAssembly(Assembly assembly)
        {
            lock (this.classes)
            {
                if (this.assemblies.Contains(assembly))
                {
                    return;
                }

                Type[] types;
                try
                {
                    types = assembly.GetTypes();
                }
                catch (ReflectionTypeLoadException ex)
                {
                    // skip the types whose dependencies are not there
                    types = ex.Types.Where(t => t != null).ToArray();
                }

                this.assemblies.Add(assembly);
                this.classes.AddRange(types.Where(t => t.IsVisible && t.IsClass && !t.IsAbstract && !t.ContainsGenericParameters));
            }
        }
    }
}
