// Stand-in for the missing TreasureChest container: the views of the chest (resolving, filling, both).
using System;

namespace TreasureChest
{
    public interface IChest
    {
        Lease<T> Fetch<T>();

        Lease<object> Fetch(Type serviceType);
    }

    public interface IChestFilling
    {
        CustomRegistration AddCustom { get; }

        IChestFilling RegisterAssemblyOf<T>();

        IChestFilling InstallExtension<TExtension>() where TExtension : ChestExtensionBase, new();

        IChestFilling InstallExtension(ChestExtensionBase extension);

        IChestFilling Add<TService>();

        IChestFilling Add<TService, TImpl>() where TImpl : TService;

        IChestFilling Add<TService1, TService2, TImpl>() where TImpl : TService1, TService2;

        IChestFilling Add(Type serviceType);

        IChestFilling AddTransient<TService>();

        IChestFilling AddTransient<TService, TImpl>() where TImpl : TService;

        IChestFilling AddInstance<T>(T instance);

        IChestFilling AddFactory<TFactory>() where TFactory : class;

        IChestFilling AddRegistration(ServiceRegistration registration);

        void Done();
    }

    public interface IChestMaster : IChest, IChestFilling
    {
        ServicesRegistry ServicesRegistry { get; }

        ReflectionExplorer ReflectionExplorer { get; }

        void AssertExtensionIsInstalled<TExtension>() where TExtension : ChestExtensionBase;
    }

    public interface ILeaseReturning
    {
        void Return(object component);
    }
}
