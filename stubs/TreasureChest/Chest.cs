// Stand-in for the missing TreasureChest container: the dependency-injection container that starts both programs.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using Castle.DynamicProxy;
using TreasureChest.Logging;

namespace TreasureChest
{
    public class Chest : IChestMaster, ILeaseReturning, IDisposable
    {
        private static readonly ProxyGenerator proxyGenerator = new ProxyGenerator();

        [ThreadStatic]
        private static List<Type> typesInBuild;

        private readonly ILogger logger;
        private readonly ServicesRegistry servicesRegistry = new ServicesRegistry();
        private readonly ReflectionExplorer reflectionExplorer = new ReflectionExplorer();
        private readonly List<Type> installedExtensions = new List<Type>();
        private readonly List<KeyValuePair<ServiceRegistration, object>> singletons = new List<KeyValuePair<ServiceRegistration, object>>();
        private readonly ConditionalWeakTable<object, TransientLifestyle> transients = new ConditionalWeakTable<object, TransientLifestyle>();

        public Chest(ILogger logger)
        {
            this.logger = logger;
            this.RegisterInstance(this, typeof(IChestMaster), typeof(IChest));
        }

        /// <summary>
        /// Raised for each component the chest creates, with its registered implementation type.
        /// </summary>
        public event Action<Type, object> ComponentCreated;

        /// <summary>
        /// Raised for each component the chest destroys (a returned transient, a singleton when the chest is disposed).
        /// </summary>
        public event Action<Type, object> ComponentDestroyed;

        public ServicesRegistry ServicesRegistry
        {
            get { return this.servicesRegistry; }
        }

        public ReflectionExplorer ReflectionExplorer
        {
            get { return this.reflectionExplorer; }
        }

        public CustomRegistration AddCustom
        {
            get { return new CustomRegistration(this); }
        }

        public Lease<T> Fetch<T>()
        {
            return new Lease<T>((T)this.Resolve(typeof(T), null), this);
        }

        public Lease<object> Fetch(Type serviceType)
        {
            return new Lease<object>(this.Resolve(serviceType, null), this);
        }

        public IChestFilling RegisterAssemblyOf<T>()
        {
            this.reflectionExplorer.AddAssembly(typeof(T).Assembly);
            return this;
        }

        public IChestFilling InstallExtension<TExtension>() where TExtension : ChestExtensionBase, new()
        {
            return this.InstallExtension(new TExtension());
        }

        public IChestFilling InstallExtension(ChestExtensionBase extension)
        {
            lock (this.installedExtensions)
            {
                this.installedExtensions.Add(extension.GetType());
            }

            extension.Initialize(this);
            return this;
        }

        public void AssertExtensionIsInstalled<TExtension>() where TExtension : ChestExtensionBase
        {
            lock (this.installedExtensions)
            {
                if (!this.installedExtensions.Any(t => typeof(TExtension).IsAssignableFrom(t)))
                {
                    throw new ChestException(string.Format(CultureInfo.InvariantCulture, "The chest extension {0} must be installed first.", typeof(TExtension).FullName));
                }
            }
        }

        public IChestFilling Add<TService>()
        {
            return this.Add(typeof(TService));
        }

        public IChestFilling Add<TService, TImpl>() where TImpl : TService
        {
            this.Register(typeof(TImpl), new SingletonLifestyle(this), typeof(TService));
            return this;
        }

        public IChestFilling Add<TService1, TService2, TImpl>() where TImpl : TService1, TService2
        {
            this.Register(typeof(TImpl), new SingletonLifestyle(this), typeof(TService1), typeof(TService2));
            return this;
        }

        public IChestFilling Add(Type serviceType)
        {
            this.Register(ImplementationOf(serviceType), new SingletonLifestyle(this), serviceType);
            return this;
        }

        public IChestFilling AddTransient<TService>()
        {
            this.Register(ImplementationOf(typeof(TService)), new TransientLifestyle(this), typeof(TService));
            return this;
        }

        public IChestFilling AddTransient<TService, TImpl>() where TImpl : TService
        {
            this.Register(typeof(TImpl), new TransientLifestyle(this), typeof(TService));
            return this;
        }

        public IChestFilling AddInstance<T>(T instance)
        {
            this.RegisterInstance(instance, typeof(T));
            return this;
        }

        public IChestFilling AddFactory<TFactory>() where TFactory : class
        {
            ServiceRegistration registration = this.Register(typeof(TFactory), new SingletonLifestyle(this), typeof(TFactory));
            registration.FactoryMethod = c => proxyGenerator.CreateInterfaceProxyWithoutTarget(typeof(TFactory), new TypedFactoryInterceptor(c));
            return this;
        }

        public IChestFilling AddRegistration(ServiceRegistration registration)
        {
            this.servicesRegistry.Add(registration);
            return this;
        }

        public void Done()
        {
        }

        public void Return(object component)
        {
            TransientLifestyle lifestyle;
            if (component != null && this.transients.TryGetValue(component, out lifestyle))
            {
                this.transients.Remove(component);
                lifestyle.Return(component);
            }
        }

        public void Dispose()
        {
            List<KeyValuePair<ServiceRegistration, object>> created;
            lock (this.singletons)
            {
                created = this.singletons.ToList();
                this.singletons.Clear();
            }

            for (int i = created.Count - 1; i >= 0; i--)
            {
                this.Destroy(created[i].Key, created[i].Value);
            }
        }

        internal static Type ImplementationOf(Type serviceType)
        {
            return serviceType.IsInterface || serviceType.IsAbstract ? null : serviceType;
        }

        internal ServiceRegistration Register(Type implType, LifestyleBase lifestyle, params Type[] serviceTypes)
        {
            ServiceRegistration registration = new ServiceRegistration();
            registration.ImplType = implType;
            foreach (Type serviceType in serviceTypes.Distinct())
            {
                registration.ServiceTypes.Add(serviceType);
            }

            registration.RegistrationHandler = lifestyle;
            lifestyle.Initialize(registration);
            this.AddRegistration(registration);
            return registration;
        }

        /// <summary>
        /// Resolves a service; <paramref name="args"/> are the typed factory's arguments for the constructor (may be null).
        /// </summary>
        internal object Resolve(Type serviceType, IDictionary<string, object> args)
        {
            ServiceRegistration registration = this.servicesRegistry.FindRegistration(serviceType);
            if (registration != null)
            {
                return registration.RegistrationHandler.Fetch(args);
            }

            Type itemType = EnumerableItemType(serviceType);
            if (itemType != null)
            {
                List<ServiceRegistration> registrations = this.servicesRegistry.EnumerateRegistrationsForService(itemType).ToList();
                Array items = Array.CreateInstance(itemType, registrations.Count);
                for (int i = 0; i < registrations.Count; i++)
                {
                    items.SetValue(registrations[i].RegistrationHandler.Fetch(null), i);
                }

                return items;
            }

            if (args != null && ImplementationOf(serviceType) != null)
            {
                // a typed factory may build a class nobody registered
                return this.Construct(serviceType, null, args);
            }

            throw new ChestException(string.Format(CultureInfo.InvariantCulture, "No service is registered for {0}{1}.", serviceType.FullName, BuildChain()));
        }

        internal object Build(ServiceRegistration registration, IDictionary<string, object> args)
        {
            object instance;
            if (registration.FactoryMethod != null)
            {
                instance = registration.FactoryMethod(this);
            }
            else
            {
                if (registration.ImplType == null)
                {
                    registration.ImplType = this.FindImplementation(registration.ServiceTypes[0]);
                }

                instance = this.Construct(registration.ImplType, registration.Args, args);
            }

            foreach (Action<object> action in registration.OnCreateActions)
            {
                action(instance);
            }

            this.ComponentCreated?.Invoke(registration.ImplType ?? instance.GetType(), instance);
            return instance;
        }

        internal void TrackTransient(object instance, TransientLifestyle lifestyle)
        {
            if (instance != null)
            {
                this.transients.Remove(instance);
                this.transients.Add(instance, lifestyle);
            }
        }

        internal void TrackSingleton(ServiceRegistration registration, object instance)
        {
            lock (this.singletons)
            {
                this.singletons.Add(new KeyValuePair<ServiceRegistration, object>(registration, instance));
            }
        }

        internal void Destroy(ServiceRegistration registration, object instance)
        {
            foreach (Action<object> action in registration.OnDestroyActions)
            {
                action(instance);
            }

            IDisposable disposable = instance as IDisposable;
            if (disposable != null)
            {
                disposable.Dispose();
            }

            this.ComponentDestroyed?.Invoke(registration.ImplType ?? instance.GetType(), instance);
        }

        private void RegisterInstance(object instance, params Type[] serviceTypes)
        {
            SingletonLifestyle lifestyle = new SingletonLifestyle(this);
            lifestyle.SetInstance(instance);
            this.Register(instance.GetType(), lifestyle, serviceTypes);
        }

        private static Type EnumerableItemType(Type type)
        {
            return type.IsGenericType && type.GetGenericTypeDefinition() == typeof(IEnumerable<>) ? type.GetGenericArguments()[0] : null;
        }

        private static string BuildChain()
        {
            if (typesInBuild == null || typesInBuild.Count == 0)
            {
                return string.Empty;
            }

            return " (while building " + string.Join(" <- ", typesInBuild.AsEnumerable().Reverse().Select(t => t.FullName)) + ")";
        }

        private Type FindImplementation(Type serviceType)
        {
            List<Type> candidates = this.reflectionExplorer.FindImplementationsOfTypes(serviceType).ToList();
            if (candidates.Count > 1)
            {
                string preferredName = serviceType.IsInterface && serviceType.Name.StartsWith("I", StringComparison.Ordinal) ? serviceType.Name.Substring(1) : serviceType.Name;
                List<Type> preferred = candidates.Where(t => t.Name == preferredName).ToList();
                if (preferred.Count == 1)
                {
                    return preferred[0];
                }

                throw new ChestException(string.Format(
                    CultureInfo.InvariantCulture,
                    "Several classes implement {0}: {1}{2}.",
                    serviceType.FullName,
                    string.Join(", ", candidates.Select(t => t.FullName)),
                    BuildChain()));
            }

            if (candidates.Count == 0)
            {
                throw new ChestException(string.Format(CultureInfo.InvariantCulture, "No class in the registered assemblies implements {0}{1}.", serviceType.FullName, BuildChain()));
            }

            return candidates[0];
        }

        /// <summary>
        /// Creates an instance through its greediest public constructor whose parameters can all be supplied:
        /// by name from the registration's args, by name (then by type) from the factory's args, from the chest,
        /// or from their default values.
        /// </summary>
        private object Construct(Type implType, IDictionary<string, object> registeredArgs, IDictionary<string, object> factoryArgs)
        {
            if (typesInBuild == null)
            {
                typesInBuild = new List<Type>();
            }

            if (typesInBuild.Contains(implType))
            {
                throw new ChestException(string.Format(CultureInfo.InvariantCulture, "Circular dependency on {0}{1}.", implType.FullName, BuildChain()));
            }

            typesInBuild.Add(implType);
            try
            {
                string missing = null;
                foreach (ConstructorInfo constructor in implType.GetConstructors().OrderByDescending(c => c.GetParameters().Length))
                {
                    object[] values;
                    ParameterInfo missingParameter = this.TryBindParameters(constructor.GetParameters(), registeredArgs, factoryArgs, out values);
                    if (missingParameter == null)
                    {
                        return constructor.Invoke(values);
                    }

                    missing = missing ?? missingParameter.ParameterType.Name + " " + missingParameter.Name;
                }

                throw new ChestException(string.Format(CultureInfo.InvariantCulture, "No public constructor of {0} can be satisfied, missing: {1}{2}.", implType.FullName, missing, BuildChain()));
            }
            catch (TargetInvocationException ex)
            {
                if (ex.InnerException is ChestException)
                {
                    ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
                }

                throw new ChestException(string.Format(CultureInfo.InvariantCulture, "Creating {0} failed: {1}", implType.FullName, ex.InnerException.Message), ex.InnerException);
            }
            finally
            {
                typesInBuild.RemoveAt(typesInBuild.Count - 1);
            }
        }

        /// <returns>The first parameter that cannot be supplied, or null when all are bound.</returns>
        private ParameterInfo TryBindParameters(ParameterInfo[] parameters, IDictionary<string, object> registeredArgs, IDictionary<string, object> factoryArgs, out object[] values)
        {
            values = new object[parameters.Length];
            bool[] bound = new bool[parameters.Length];
            List<string> unusedFactoryArgs = factoryArgs == null ? new List<string>() : factoryArgs.Keys.ToList();

            for (int i = 0; i < parameters.Length; i++)
            {
                object value;
                if (registeredArgs != null && registeredArgs.TryGetValue(parameters[i].Name, out value))
                {
                    values[i] = ConvertArg(value, parameters[i].ParameterType);
                    bound[i] = true;
                }
                else if (unusedFactoryArgs.Remove(parameters[i].Name))
                {
                    values[i] = ConvertArg(factoryArgs[parameters[i].Name], parameters[i].ParameterType);
                    bound[i] = true;
                }
            }

            bool[] fromChest = new bool[parameters.Length];
            for (int i = 0; i < parameters.Length; i++)
            {
                if (bound[i])
                {
                    continue;
                }

                Type type = parameters[i].ParameterType;
                string byType = unusedFactoryArgs.FirstOrDefault(name => type.IsInstanceOfType(factoryArgs[name]));
                if (byType != null)
                {
                    values[i] = factoryArgs[byType];
                    unusedFactoryArgs.Remove(byType);
                }
                else if (this.servicesRegistry.FindRegistration(type) != null || EnumerableItemType(type) != null)
                {
                    fromChest[i] = true;
                }
                else if (parameters[i].HasDefaultValue)
                {
                    values[i] = parameters[i].DefaultValue;
                }
                else
                {
                    return parameters[i];
                }
            }

            for (int i = 0; i < parameters.Length; i++)
            {
                if (fromChest[i])
                {
                    values[i] = this.Resolve(parameters[i].ParameterType, null);
                }
            }

            return null;
        }

        private static object ConvertArg(object value, Type type)
        {
            if (value == null || type.IsInstanceOfType(value) || !(value is IConvertible))
            {
                return value;
            }

            return Convert.ChangeType(value, Nullable.GetUnderlyingType(type) ?? type, CultureInfo.InvariantCulture);
        }
    }
}
