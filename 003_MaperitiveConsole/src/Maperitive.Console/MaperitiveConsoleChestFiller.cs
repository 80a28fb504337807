/*
 * Configures the dependency-injection chest for the console application. It registers assemblies,
 * then installs the core, persistence, settings, map, rendering, command, MVP and Maperitive
 * extensions, and installs the console shell extension last. The flags bitmask decides whether the
 * settings store is loaded or persisted and whether rendering is parallel. After installation it
 * publishes the chest's SRS registry to the static SrsGate.
 */
using System;
using System.Diagnostics.CodeAnalysis;

using Brejc.Common.Props;
using Brejc.Geometry.Infrastructure;
using Brejc.SpatialReferencing;
using Deska;
using Deska.Mvp;

using Karta;
using Karta.ChestInfrastructure;
using Karta.Infrastructure;
using Karta.RenderingRules;

using Maperitive.ChestInfrastructure;
using Maperitive.Gui.Presenters;
using Maperitive.Infrastructure;
using Maperitive.PythonScripting;
using Maperitive.Services;

using TreasureChest;

namespace Maperitive.Console
{
    public class MaperitiveConsoleChestFiller
    {
        public const string StoreFileName = "UserSettings/store-console.dat";

        [SuppressMessage("Microsoft.Naming", "CA1726:UsePreferredTerms", MessageId = "flags")]
        [SuppressMessage("Microsoft.Design", "CA1011:ConsiderPassingBaseTypesAsParameters")]
        [SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic")]
        [SuppressMessage("Microsoft.Performance", "CA1804:RemoveUnusedLocals", MessageId = "projectionType")]
        public void FillChest(IChestMaster chest, MaperitiveChestFlags flags)
        {
            // Registers the assemblies that contain these three types with the chest.
            chest.RegisterAssemblyOf<ITypeHandler>().RegisterAssemblyOf<IMap>()
                .RegisterAssemblyOf<MaperitiveMainPresenter>();

            chest.InstallExtension<AppCoreExtension>()
                .InstallExtension<TypeHandlersExtension>();
            // Store loading and persisting follow separate flag bits. Program passes LoadStore but
            // not PersistStore, so the store file is loaded, while the persist argument here is
            // false.
            StorePersistenceExtension storePersistenceExtension = new StorePersistenceExtension((flags & MaperitiveChestFlags.LoadStore) != 0, (flags & MaperitiveChestFlags.PersistStore) != 0, StoreFileName);
            chest.InstallExtension(storePersistenceExtension);

            // User settings are built from the five registered providers into
            // PersistedUserSettings.
            UserSettingsExtension userSettings = new UserSettingsExtension(typeof(PersistedUserSettings));
            userSettings.RegisterSettingsProvider<BrejcGeometryUserSettingsBuilder>()
                .RegisterSettingsProvider<DeskaUserSettingsProvider>()
                .RegisterSettingsProvider<KartaUserSettingsBuilder>()
                .RegisterSettingsProvider<RenderingPropertiesBuilder>()
                .RegisterSettingsProvider<MaperitiveUserSettingsBuilder>();
            DeskaMvpExtension deskaMvpExtension = new DeskaMvpExtension();
            chest.InstallExtension(userSettings)
                .InstallExtension<OsmExtension>()
                .InstallExtension<SrsExtension>()
                .InstallExtension<RastersExtension>()
                .InstallExtension<DemExtension>()
                .InstallExtension<TextRenderingExtension>();
            // Parallel rendering follows its flag bit, which Program sets. The viewport is
            // registered as a 100x100 virtual viewport, and the shell's Configure casts it back to
            // VirtualMapViewport and resizes it.
            KartaCoreExtension kartaCoreExtension = new KartaCoreExtension((flags & MaperitiveChestFlags.ParallelRendering) != 0, typeof(MaperitivePythonErrorLog));
            kartaCoreExtension.ViewportRegistrationAction = c => c.AddInstance<Brejc.Cartography.IMapViewport>(new Brejc.Cartography.VirtualMapViewport(100, 100));

            chest.InstallExtension(kartaCoreExtension);
            chest.InstallExtension<SvgPaintingExtension>()
                .InstallExtension<CommandsExtension>()
                .InstallExtension(deskaMvpExtension);
            MaperitiveExtension maperitiveExtension = new MaperitiveExtension(flags);
            chest.InstallExtension(maperitiveExtension);

            chest.InstallExtension<MaperitiveConsoleShellExtension>();

            // Runs after every extension is installed, so the registry is fetched from the fully
            // configured chest.
            SrsGate.AssignSrsRegistry(chest.Fetch<ISrsRegistry>().Instance);
        }
    }
}
