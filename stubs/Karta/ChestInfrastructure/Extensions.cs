// Stand-in for the missing Karta map engine: the chest extensions that register the library services (Brejc, Karta).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Brejc.Cartography;
using Brejc.Cartography.Printing;
using Brejc.Common.Events;
using Brejc.Common.FileSystem;
using Brejc.Common.Ftp;
using Brejc.Common.Misc;
using Brejc.Common.Props;
using Brejc.Common.Web;
using Brejc.DemLibrary;
using Brejc.DemLibrary.Algorithms;
using Brejc.DemLibrary.Algorithms.Hillshading;
using Brejc.DemLibrary.Srtm;
using Brejc.DemLibrary.SrtmV3;
using Brejc.DemLibrary.ViewfinderPanoramas;
using Brejc.Geometry.Algorithms.MapLabeling.ContourLabeling;
using Brejc.Geometry.Rasters;
using Brejc.OsmLibrary.OsmApi;
using Brejc.OsmLibrary.OsmProcessing;
using Brejc.OsmLibrary.Specifications;
using Brejc.Rasters;
using Brejc.SpatialReferencing;
using Karta.D3.Collada;
using Karta.DataSources;
using Karta.DataSources.Contours;
using Karta.DataSources.Gpx;
using Karta.DataSources.WebMaps;
using Karta.Extensibility;
using Karta.Infrastructure;
using Karta.MapControlling;
using Karta.MapProjections;
using Karta.RenderingRules;
using Karta.RenderingRules.Parsing;
using Karta.Scripting.Parameters;
using TreasureChest;

namespace Karta.ChestInfrastructure
{
    public class AppCoreExtension : ChestExtensionBase
    {
        public override void Initialize(IChestMaster chest)
        {
            base.Initialize(chest);
            chest.Add<IApplicationInfo, ApplicationInfo>()
                .Add<IFileSystem, DiskFileSystem>()
                .Add<ITemporaryFileStorage, TemporaryFileStorage>()
                .Add<IProgramRunner, ProgramRunner>()
                .Add<ITimeService, TimeService>()
                .Add<IEventAggregator, DefaultEventAggregator>()
                .AddFactory<IWebClientFactory>()
                .AddTransient<IWebClient, WebClientWithTimeout>()
                .AddFactory<IFtpSessionFactory>()
                .AddTransient<IFtpSession, FtpSession>();
        }
    }

    public class TypeHandlersExtension : ChestExtensionBase
    {
        public override void Initialize(IChestMaster chest)
        {
            base.Initialize(chest);
            TypeHandlersRegistry registry = new TypeHandlersRegistry();
            registry.RegisterTypeHandler(new MapPositionTypeHandler());
            chest.AddInstance<ITypeHandlersRegistry>(registry)
                .Add<ITypeHandlersFactory, TypeHandlersFactory>();
        }
    }

    /// <summary>
    /// Registers the user settings and their providers. When the settings are first built, every registered
    /// settings consumer gets them as it is built (ConsumeSettings) and hands its values back as it is destroyed
    /// (PersistSettings); the settings are persisted last.
    /// </summary>
    public class UserSettingsExtension : ChestExtensionBase
    {
        private readonly Type persistedSettingsType;
        private readonly List<Type> providerTypes = new List<Type>();
        private readonly HashSet<ServiceRegistration> hookedRegistrations = new HashSet<ServiceRegistration>();
        private readonly ConditionalWeakTable<object, object> fedConsumers = new ConditionalWeakTable<object, object>();
        private IUserSettings settings;

        public UserSettingsExtension(Type persistedSettingsType)
        {
            this.persistedSettingsType = persistedSettingsType;
        }

        public UserSettingsExtension RegisterSettingsProvider<T>()
            where T : IUserSettingsProvider
        {
            this.providerTypes.Add(typeof(T));
            return this;
        }

        public override void Initialize(IChestMaster chest)
        {
            base.Initialize(chest);
            foreach (Type providerType in this.providerTypes)
            {
                Register(chest, providerType, new SingletonLifestyle(chest), typeof(IUserSettingsProvider));
            }

            ServiceRegistration registration = Register(chest, this.persistedSettingsType, new SingletonLifestyle(chest), typeof(IUserSettings));
            registration.OnCreateActions.Add(x =>
            {
                this.settings = (IUserSettings)x;
                this.HookConsumers();
            });
            registration.OnDestroyActions.Add(x =>
            {
                MethodInfo persist = x.GetType().GetMethod("PersistSettings", Type.EmptyTypes);
                if (persist != null)
                {
                    persist.Invoke(x, null);
                }
            });
        }

        internal static ServiceRegistration Register(IChestMaster chest, Type implType, LifestyleBase lifestyle, Type serviceType)
        {
            ServiceRegistration registration = new ServiceRegistration();
            registration.ImplType = implType;
            registration.RegistrationHandler = lifestyle;
            registration.RegistrationHandler.Initialize(registration);
            registration.ServiceTypes.Add(serviceType);
            registration.ServiceTypes.Add(implType);
            chest.AddRegistration(registration);
            return registration;
        }

        private void HookConsumers()
        {
            foreach (Type consumerType in this.Chest.ReflectionExplorer.FindImplementationsOfTypes(typeof(IUserSettingsConsumer)))
            {
                foreach (Type serviceType in consumerType.GetInterfaces().Concat(new[] { consumerType }))
                {
                    foreach (ServiceRegistration registration in this.Chest.ServicesRegistry.EnumerateRegistrationsForService(serviceType))
                    {
                        if ((registration.ImplType == consumerType || registration.ImplType == null) && this.hookedRegistrations.Add(registration))
                        {
                            registration.OnCreateActions.Add(this.FeedConsumer);
                            registration.OnDestroyActions.Add(this.PersistConsumer);
                        }
                    }
                }
            }
        }

        private void FeedConsumer(object component)
        {
            IUserSettingsConsumer consumer = component as IUserSettingsConsumer;
            object fed;
            if (consumer != null && !this.fedConsumers.TryGetValue(consumer, out fed))
            {
                this.fedConsumers.Add(consumer, null);
                consumer.ConsumeSettings(new PropertiesSchemaBuilder(this.settings.Schema), this.settings);
            }
        }

        private void PersistConsumer(object component)
        {
            IUserSettingsConsumer consumer = component as IUserSettingsConsumer;
            object fed;
            if (consumer != null && this.fedConsumers.TryGetValue(consumer, out fed))
            {
                consumer.PersistSettings(this.settings);
            }
        }
    }

    public class OsmExtension : ChestExtensionBase
    {
        public override void Initialize(IChestMaster chest)
        {
            base.Initialize(chest);
            chest.Add<IOsmDataProcessorFactory, OsmDataProcessorFactory>()
                .Add<IOsmReadOnlyClientFactory, OsmReadOnlyClientFactory>()
                .Add<ISpatialConditionEvaluationContext, SpatialConditionEvaluationContext>();
        }
    }

    public class SrsExtension : ChestExtensionBase
    {
        public override void Initialize(IChestMaster chest)
        {
            base.Initialize(chest);
            chest.Add<ISrsRegistry, SrsRegistry>()
                .Add<ISrsTransformationService, SrsTransformationService>()
                .Add<PaperSizesRegistry>();
        }
    }

    public class RastersExtension : ChestExtensionBase
    {
        public override void Initialize(IChestMaster chest)
        {
            base.Initialize(chest);
            chest.Add<IBitmapRasterFileLoader, BitmapRasterFileLoader>()
                .Add<IBitmapRasterFileSaver, BitmapRasterFileSaver>()
                .Add<IWorldFileHandler, WorldFileHandler>();
        }
    }

    public class DemExtension : ChestExtensionBase
    {
        public override void Initialize(IChestMaster chest)
        {
            base.Initialize(chest);
            chest.Add<NasaSrtm1Source>()
                .Add<NasaSrtm3Source>()
                .Add<NasaSrtmV3R1Source>()
                .Add<NasaSrtmV3R3Source>()
                .Add<AlpsDem1Source>()
                .Add<IDemSourcesRegistry, DemSourcesRegistry>()
                .Add<IHillshader, Hillshader>()
                .Add<IElevationColorer, ElevationColorer>()
                .Add<ICustomSrtmSourceFactory, CustomSrtmSourceFactory>()
                .Add<IContoursLabelMeasurer, ContoursLabelMeasurer>();
        }
    }

    public class KartaCoreExtension : ChestExtensionBase
    {
        private readonly bool useThreading;
        private readonly Type pythonErrorLogType;

        public KartaCoreExtension(bool useThreading, Type pythonErrorLogType)
        {
            this.useThreading = useThreading;
            this.pythonErrorLogType = pythonErrorLogType;
        }

        public Action<IChestMaster> ViewportRegistrationAction { get; set; }

        public override void Initialize(IChestMaster chest)
        {
            base.Initialize(chest);
            if (this.ViewportRegistrationAction != null)
            {
                this.ViewportRegistrationAction(chest);
            }
            else
            {
                chest.AddInstance<IMapViewport>(new VirtualMapViewport(1000, 1000));
            }

            chest.Add<IMainMapContext, MainMapContext>()
                .Add<IMap, Map>()
                .AddFactory<IMapDataSourceFactory>()
                .AddTransient<OsmFileMapDataSource>()
                .AddTransient<GpxDataSource>()
                .AddTransient<ImageMapDataSource>()
                .AddTransient<ContoursDataSource>()
                .AddFactory<IMapDataLayerFactory>()
                .AddTransient<WebMapLayer>()
                .AddFactory<IWebMapTilesManagerFactory>()
                .AddTransient<WebMapTilesManager>()
                .Add<IWebMapProviderFactory, WebMapProviderFactory>()
                .Add<FileSetScriptingParameter>()
                .Add<GeometryBoundsScriptingParameter>()
                .Add<PrintingBoundsScriptingParameter>()
                .Add<MousePositionScriptingParameter>()
                .Add<IRenderingPropertiesRegistry, RenderingPropertiesRegistry, RenderingPropertiesRegistry>()
                .AddTransient<RenderingRulesParser>()
                .Add<IWorldToColladaExporter, WorldToColladaExporter>()
                .AddCustom.Service<MapObserver>()
                .FactoryMethod<IMainMapContext>(c => (MapObserver)c.MainMap.MapProjection.Observer)
                .Done.Done();

            UserSettingsExtension.Register(chest, this.pythonErrorLogType, new SingletonLifestyle(chest), typeof(IPythonScriptErrorLog));
            var engines = chest.ReflectionExplorer.FindImplementationsOfTypes(typeof(IPythonScriptEngine))
                .Where(x => !x.IsAbstract && !x.IsInterface).ToList();
            if (engines.Count == 1)
            {
                UserSettingsExtension.Register(chest, engines[0], new SingletonLifestyle(chest), typeof(IPythonScriptEngine));
            }
        }
    }
}
