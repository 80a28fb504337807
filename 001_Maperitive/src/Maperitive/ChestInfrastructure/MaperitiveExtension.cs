/*
 * Wires the core application services into the chest. These are factory interfaces, ordinary
 * services (several implementations listed under two or three interfaces), the optional script
 * executor, transient executors and loaders, and every IUpdateWatcher implementation as transient.
 * It then scans classes. Each command or task goes through RegisterCommandOrTask as transient.
 * Each map data source file loader or file type registration goes through
 * RegisterMapDataSourceType as a singleton, except OsmFileLoader. Both helpers build a
 * ServiceRegistration by hand, so one implementation can be fetched by its marker interface, by
 * related interfaces and by its own concrete type.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Brejc.Common.Commands;
using Brejc.Common.Tasks;
using Deska.Scripting;
using Deska.Texo.Menus;
using Karta.Scripting.Parameters;
using Maperitive.Commands;
using Maperitive.Gui.Presenters;
using Maperitive.Infrastructure;
using Maperitive.Processing;
using Maperitive.Services;
using Maperitive.Services.MapDataSourceLoading;
using Maperitive.Services.Watchers;
using Maperitive.PythonScripting;
using Maperitive.Scripting;
using TreasureChest;

namespace Maperitive.ChestInfrastructure
{
    public class MaperitiveExtension : ChestExtensionBase
    {
        /// <summary>
        /// Cached marker types shared by the class-scan predicates and by the registration helpers,
        /// which use them to choose the service types each scanned class is registered under.
        /// </summary>
        private static readonly Type commandType = typeof(IUserCommand);
        private static readonly Type taskType = typeof(ITask);
        private static readonly Type mapDataSourceFileLoaderType = typeof(IMapDataSourceFileLoader);
        private static readonly Type mapDataSourceFileTypeRegistrationType = typeof(IMapDataSourceFileTypeRegistration);

        /// <summary>
        /// Bit flags from the constructor; in this class only DoNotRegisterScriptExecutor is
        /// tested.
        /// </summary>
        private readonly MaperitiveChestFlags flags;

        [SuppressMessage("Microsoft.Naming", "CA1726:UsePreferredTerms", MessageId = "flags")]
        public MaperitiveExtension(MaperitiveChestFlags flags)
        {
            this.flags = flags;
        }

        public override void Initialize(IChestMaster chest)
        {
            base.Initialize(chest);

            // explicit registration
            chest.AddInstance(ChestEventsKernel.CreateCountingContainer(chest));

            // These interfaces are registered with AddFactory instead of Add, so no implementation
            // class is listed for them here.
            chest.AddFactory<IAppDiagnosticsFactory>()
                .AddFactory<ICommandFactory>()
                .AddFactory<INoticeFactory>()
                .AddFactory<ITaskExecutorFactory>()
                .AddFactory<ITaskFactory>()
                .AddFactory<IUpdateWatcherFactory>();

            // Where Add lists two or more interfaces before a class, as with
            // RenderingRulesetsRegistry, the one implementation is registered under each listed
            // interface; CommandMemory gets its constructor argument maxHistorySize set to 50.
            chest.Add<BasicUserSettings>()
                .Add<IBeeper>()
                .AddCustom.Service<ICommandMemoryController>()
                .ImplementedBy<CommandMemory>()
                .Arg("maxHistorySize", 50)
                .Done
                .Add<CommandShellContext>()
                .Add<IDetailedHumanReadableCommandDescriptor>()
                .Add<IMapDataLayerRegistryParameter>()
                .Add<IOneLinerHumanReadableCommandDescriptor>()
                .Add<IMapDataSourceFileRecognizer, Maperitive.Services.MapDataSourceLoading.MapDataSourceFileRecognizer>()
                .Add<IMapDataSourceFileTypesRegistry>()
                .Add<IMaperitiveConfiguration, MaperitiveConfiguration>()
                .Add<MappingShellContext>()
                .Add<IPythonScriptExecutor>()
                .Add<IRenderingRulesetsRegistry, IApplicationMenuEditor, RenderingRulesetsRegistry>()
                .Add<ISaveMapScriptHelper>()
                .Add<SynchronousCommandLogTaskExecutionContext>()
                .Add<ITaskExecutionContext, IDispatchingTaskExecutionContext, DispatchingTaskExecutionContext>()
                .Add<ITaskExecutor, IAsynchronousCommandLogTaskExecutor, AsynchronousCommandLogTaskExecutor>()
                .Add<ITaskScheduler>()
                .Add<ITaskSchedulingContext>()
                .Add<IZipper>();

            // The executor is registered unless the DoNotRegisterScriptExecutor bit (1 << 5, 0x20)
            // is set, e.g. flags ConsoleMode | DoNotRegisterScriptExecutor = 0x120, and 0x120 &
            // 0x20 = 0x20, which is not 0, so registration is skipped.
            if ((this.flags & MaperitiveChestFlags.DoNotRegisterScriptExecutor) == 0)
            {
                chest.Add<IScriptExecutor>();
            }

            // Transient registrations, unlike the ones above, so these are not shared between
            // fetches.
            chest.AddTransient<IAppDiagnostics>()
                .AddTransient<BackgroundTaskExecutor>()
                .AddTransient<InlineTaskExecutor>()
                .AddTransient<IRenderingRulesLoader>();
            
            // Every class implementing IUpdateWatcher is registered with the transient lifestyle;
            // the two Done calls close the custom registration and then the AddCustom builder.
            chest.AddCustom.AllImplementationsOf<IUpdateWatcher>()
                .WithLifestyle<TransientLifestyle>()
                .Done.Done();


            // scan assembly for commands and tasks and register each one of them as transient

            chest.AddCustom.ForEachClass(t => commandType.IsAssignableFrom(t) || taskType.IsAssignableFrom(t)).Do(
                (c, x) => RegisterCommandOrTask(x)).AddCustom.ForEachClass(
                t => (mapDataSourceFileLoaderType.IsAssignableFrom(t) || mapDataSourceFileTypeRegistrationType.IsAssignableFrom(t)) && t != typeof(OsmFileLoader)).Do(
                (c, x) => RegisterMapDataSourceType(x));
        }


        /// <summary>
        /// Builds a transient registration under IUserCommand if the type is a command. If it is a
        /// task, the registration is also under ITask and each of the type's interfaces assignable
        /// to ITask. The concrete type itself is always included. For a class implementing
        /// IRunPythonScriptTask, the service types include ITask, IRunPythonScriptTask and the
        /// class.
        /// </summary>
        private void RegisterCommandOrTask(Type type)
        {
            var reg = new ServiceRegistration();

            reg.ImplType = type;
            // The handler is attached and initialized with this registration before
            // AddRegistration hands the registration to the chest.
            reg.RegistrationHandler = new TransientLifestyle(Chest);
            reg.RegistrationHandler.Initialize(reg);

            if (commandType.IsAssignableFrom(type))
            {
                reg.ServiceTypes.Add(commandType);
            }

            if (taskType.IsAssignableFrom(type))
            {
                reg.ServiceTypes.Add(taskType);

                // Adding the task-derived interfaces lets a task be fetched by a specific
                // interface such as IRunPythonScriptTask, not only by ITask.
                foreach (var interfaceType in type.GetInterfaces())
                {
                    if (taskType.IsAssignableFrom(interfaceType))
                    {
                        reg.ServiceTypes.Add(interfaceType);
                    }
                }
            }

            // always register the type
            reg.ServiceTypes.Add(type);

            Chest.AddRegistration(reg);
        }

        /// <summary>
        /// Same pattern as RegisterCommandOrTask but with a singleton lifestyle. Each loader or
        /// file type registration class therefore has one shared instance, fetched by its marker
        /// interface or by its concrete type.
        /// </summary>
        private void RegisterMapDataSourceType(Type type)
        {
            var reg = new ServiceRegistration();

            reg.ImplType = type;
            reg.RegistrationHandler = new SingletonLifestyle(Chest);
            reg.RegistrationHandler.Initialize(reg);

            if (mapDataSourceFileLoaderType.IsAssignableFrom(type))
            {
                reg.ServiceTypes.Add(mapDataSourceFileLoaderType);
            }

            if (mapDataSourceFileTypeRegistrationType.IsAssignableFrom(type))
            {
                reg.ServiceTypes.Add(mapDataSourceFileTypeRegistrationType);
            }

            // always register the type
            reg.ServiceTypes.Add(type);

            Chest.AddRegistration(reg);
        }
    }
}
