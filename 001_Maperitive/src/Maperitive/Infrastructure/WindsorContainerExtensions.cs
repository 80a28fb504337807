using Castle.Facilities.TypedFactory;
using Castle.MicroKernel.Registration;
using Castle.Windsor;

namespace Maperitive.Infrastructure
{
    /// <summary>
    /// Extensions to <see cref="IWindsorContainer"/> extending its configuration capabilities.
    /// </summary>
    public static class WindsorContainerExtensions
    {
        /// <summary>
        /// Registers the given interface implementation to be a singleton.
        /// </summary>
        /// <typeparam name="TInterface">The type of the interface.</typeparam>
        /// <typeparam name="TService">The type of the service.</typeparam>
        /// <param name="windsorContainer">The windsor container.</param>
        /// <returns>The current container.</returns>
        public static IWindsorContainer Singleton<TInterface, TService>(this IWindsorContainer windsorContainer) where TService : class, TInterface where TInterface : class
        {
            // Windsor's default lifestyle is singleton, so each container makes one TService. The
            // default component name is TService's full type name, so registering the same
            // implementation twice throws.
            windsorContainer.Register(Component.For<TInterface>().ImplementedBy<TService>());
            // The container is returned so calls can be chained, e.g.
            // container.Singleton<A>().Transient<B>().
            return windsorContainer;
        }

        /// <summary>
        /// Registers the given class to be a singleton.
        /// </summary>
        /// <typeparam name="TService">The type of the service.</typeparam>
        /// <param name="windsorContainer">The windsor container.</param>
        /// <returns>The current container.</returns>
        public static IWindsorContainer Singleton<TService>(this IWindsorContainer windsorContainer) where TService : class
        {
            // Same rules as above: one instance per container, and a second registration of
            // TService throws.
            windsorContainer.Register(Component.For<TService>());
            return windsorContainer;
        }
        
        /// <summary>
        /// Registers the interface as a factory class.
        /// </summary>
        /// <typeparam name="TFactory">Type of the factory type.</typeparam>
        /// <param name="windsorContainer">The windsor container.</param>
        /// <returns>The current container.</returns>
        public static IWindsorContainer Factory<TFactory>(this IWindsorContainer windsorContainer) where TFactory : class
        {
            // AsFactory needs Windsor's TypedFactoryFacility to be added to the container before
            // this call.
            windsorContainer.Register(Component.For<TFactory>().AsFactory());
            return windsorContainer;
        }

        /// <summary>
        /// Registers the given class to be a singleton.
        /// </summary>
        /// <typeparam name="TService">The type of the service.</typeparam>
        /// <param name="windsorContainer">The windsor container.</param>
        /// <param name="name">The name of the service.</param>
        /// <returns>The current container.</returns>
        public static IWindsorContainer Singleton<TService>(this IWindsorContainer windsorContainer, string name) where TService : class
        {
            // The name must be unique in the container. Components can also be resolved by it.
            windsorContainer.Register(Component.For<TService>().Named(name));
            return windsorContainer;
        }

        /// <summary>
        /// Registers the specified service instance to be used as a singleton.
        /// </summary>
        /// <typeparam name="TService">Type of the service.</typeparam>
        /// <param name="windsorContainer">The windsor container.</param>
        /// <param name="instance">The instance.</param>
        /// <returns>The current container.</returns>
        public static IWindsorContainer Singleton<TService>(this IWindsorContainer windsorContainer, TService instance) where TService : class
        {
            // Every resolve returns this very instance. The container does not construct it.
            windsorContainer.Register(Component.For<TService>().Instance(instance));
            return windsorContainer;
        }

        /// <summary>
        /// Registers the given class to be a transient.
        /// </summary>
        /// <typeparam name="TService">The type of the service.</typeparam>
        /// <param name="container">The windsor container.</param>
        /// <returns>The windsor container.</returns>
        public static IWindsorContainer Transient<TService>(this IWindsorContainer container) where TService : class
        {
            // Each resolve makes a new instance. Windsor keeps track of transients with
            // decommission concerns until they are released, so callers should release what they
            // resolve.
            container.Register(Component.For<TService>().LifeStyle.Transient);
            return container;
        }

        /// <summary>
        /// Registers the given class to be a transient.
        /// </summary>
        /// <typeparam name="TService">The type of the service.</typeparam>
        /// <param name="container">The container.</param>
        /// <param name="name">The name.</param>
        /// <returns></returns>
        public static IWindsorContainer Transient<TService>(this IWindsorContainer container, string name) where TService : class
        {
            // As above, with a name that must be unique in the container.
            container.Register(Component.For<TService>().Named(name).LifeStyle.Transient);
            return container;
        }

        /// <summary>
        /// Registers the given class to be a transient.
        /// </summary>
        /// <typeparam name="TService">The type of the service.</typeparam>
        /// <typeparam name="TImplementation">The type of the implementation.</typeparam>
        /// <param name="container">The container.</param>
        /// <returns></returns>
        public static IWindsorContainer Transient<TService, TImplementation>(this IWindsorContainer container) where TImplementation : TService where TService : class
        {
            // A new TImplementation on every resolve of TService.
            container.Register(Component.For<TService>().ImplementedBy<TImplementation>().LifeStyle.Transient);
            return container;
        }

        /// <summary>
        /// Registers the given class to be a transient.
        /// </summary>
        /// <typeparam name="TService">The type of the service.</typeparam>
        /// <typeparam name="TImplementation">The type of the implementation.</typeparam>
        /// <param name="container">The container.</param>
        /// <param name="name">The name.</param>
        /// <returns></returns>
        public static IWindsorContainer Transient<TService, TImplementation>(this IWindsorContainer container, string name) where TImplementation : TService where TService : class
        {
            // As above, with a name that must be unique in the container.
            container.Register(Component.For<TService>().ImplementedBy<TImplementation>().Named(name).LifeStyle.Transient);
            return container;
        }
    }
}
