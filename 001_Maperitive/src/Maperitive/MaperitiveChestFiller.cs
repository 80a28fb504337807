/*
 * Builds the application's dependency container by installing extensions in a fixed order. The
 * flags decide whether settings are stored in a file, whether the previous store file is deleted,
 * whether web maps use threading and whether GUI parts are registered. Core, settings and data
 * extensions come first, then the map core, commands and MVP extension, then the application and
 * shell extensions. The GUI extension comes last and receives the MVP extension instance created
 * earlier. Finally the SRS registry is handed to SrsGate and the event aggregator is set up to
 * listen to user settings.
 */
namespace Maperitive
{
    using Brejc.Cartography;
    using Brejc.Common.Events;
    using Brejc.Common.Props;
    using Brejc.Geometry.Infrastructure;
    using Brejc.SpatialReferencing;
    using Deska;
    using Deska.Infrastructure;
    using Deska.Mvp;
    using Karta;
    using Karta.ChestInfrastructure;
    using Karta.Infrastructure;
    using Karta.MapControlling;
    using Karta.RenderingRules;
    using Karta.WinForms;
    using Maperitive.ChestInfrastructure;
    using Maperitive.Gui.Presenters;
    using Maperitive.Infrastructure;
    using Maperitive.PythonScripting;
    using Maperitive.Services;
    using TreasureChest;

    /// <summary>
    /// Chest filler.
    /// </summary>
    public class MaperitiveChestFiller
    {
        /// <summary>
        /// The name of the store file.
        /// </summary>
        public const string StoreFileName = "UserSettings/store.dat";

        /// <summary>
        /// Fills the chest.
        /// </summary>
        /// <param name="chest">The chest.</param>
        /// <param name="flags">The flags.</param>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA1726:UsePreferredTerms", MessageId = "flags")]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1011:ConsiderPassingBaseTypesAsParameters")]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic")]
        public void FillChest(IChestMaster chest, MaperitiveChestFlags flags)
        {
            // Registers the assemblies that contain these three types with the chest before any
            // extension is installed.
            chest.RegisterAssemblyOf<ITypeHandler>();
            chest.RegisterAssemblyOf<IMap>();
                        chest.RegisterAssemblyOf<MaperitiveMainPresenter>();
                        chest.InstallExtension<AppCoreExtension>().InstallExtension<TypeHandlersExtension>();

            // Each flag is tested with a bitwise AND and passed as a bool, together with
            // StoreFileName.
            var storeExt = new StorePersistenceExtension((flags & MaperitiveChestFlags.UseFileStore) != 0, (flags & MaperitiveChestFlags.DeletePreviousStoreFile) != 0, StoreFileName);
            chest.InstallExtension(storeExt);
            // User settings are backed by PersistedUserSettings. The providers are registered on
            // this one extension, in this order, before it is installed below.
            var userSettingsExt = new UserSettingsExtension(typeof(PersistedUserSettings));
            userSettingsExt
                .RegisterSettingsProvider<BrejcGeometryUserSettingsBuilder>()
                .RegisterSettingsProvider<DeskaUserSettingsProvider>()
                .RegisterSettingsProvider<KartaUserSettingsBuilder>()
                .RegisterSettingsProvider<RenderingPropertiesBuilder>()
                .RegisterSettingsProvider<MaperitiveUserSettingsBuilder>();
            // Created here but installed after the map core; the same instance is later passed to
            // the GUI extension.
            var deskaExt = new DeskaMvpExtension();
            chest
                .InstallExtension(userSettingsExt)
                .InstallExtension<OsmExtension>()
                .InstallExtension<SrsExtension>()
                .InstallExtension<RastersExtension>()
                .InstallExtension<DemExtension>()
                .InstallExtension<TextRenderingExtension>();

            var useGui = (flags & MaperitiveChestFlags.UseGui) != 0;

            var kartaCoreExt = new KartaCoreExtension((flags & MaperitiveChestFlags.UseThreadingForWebMaps) != 0, typeof(MaperitivePythonErrorLog));
            if (useGui)
            {
                // Only in GUI mode is MapDisplayControl registered as the viewport service, and
                // also for the map display, touch-screen and context-menu services.
                kartaCoreExt.ViewportRegistrationAction = c =>
                    c.AddCustom
                    .Service<IMapViewport>()
                    .AlsoRegisterFor<IMapDisplay>()
                    .AlsoRegisterFor<ITouchScreen>()
                    .AlsoRegisterFor<IMapContextMenu>()
                    .ImplementedBy<MapDisplayControl>()
                    .Done.Done();
            }

            chest
                .InstallExtension(kartaCoreExt)
                .InstallExtension<SvgPaintingExtension>()
                .InstallExtension<CommandsExtension>()
                .InstallExtension(deskaExt);
            var maperitiveExt = new MaperitiveExtension(flags);
            chest.InstallExtension(maperitiveExt);

            chest.InstallExtension<MaperitiveShellExtension>();
            // The SRS registry is fetched only after all the non-GUI extensions are installed,
            // then handed to the static SrsGate.
            SrsGate.AssignSrsRegistry(chest.Fetch<ISrsRegistry>().Instance);

            if (useGui)
            {
                chest.InstallExtension(new MaperitiveGuiExtension(deskaExt));
            }

            ConfigureEventAggregatorListening(chest);
        }

        private static void ConfigureEventAggregatorListening(IChestMaster chest)
        {
            using (var eaLease = chest.Fetch<IEventAggregator>())
            {
                // Listening is set up only when the aggregator is the default implementation; both
                // leases are disposed at the end of their using blocks.
                if (eaLease.Instance is DefaultEventAggregator)
                {
                    using (var usLease = chest.Fetch<IUserSettings>())
                    {
                        ((DefaultEventAggregator)eaLease.Instance).ConfigureUserSettingsListening(usLease.Instance);
                    }
                }
            }
        }
    }
}
