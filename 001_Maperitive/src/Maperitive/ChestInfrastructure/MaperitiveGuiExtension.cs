/*
 * Registers the desktop user interface in the chest: the main presenter, form and desktop, plus a
 * documentation browser chosen by platform. Dialog, singleton, tabbed, floating and document views
 * go through the supplied DeskaMvpExtension. It also registers map and notice services, transient
 * notices and views, and a text dictionary of tooltip strings. It then fills the type converter,
 * editor presenter and type handler registries, the last two by scanning for implementations.
 * Initialize fetches IApplicationInfo and those registries plus ITypeHandlersFactory, so they must
 * already be registered in the chest when it runs.
 */
using System.Windows.Forms;
using Brejc.Common.FileSystem;
using Brejc.Common.Misc;
using Brejc.Common.Props;
using Brejc.Common.Resources;
using Brejc.Cartography.Printing;
using Brejc.Geometry;
using Deska.Infrastructure;
using Deska.Mvp;
using Deska.Mvp.Presenters;
using Deska.Mvp.Views;
using Deska.Texo.Menus;
using Deska.Texo.WinForms.PropertyGridding;
using Deska.Texo.WinForms.WinFormsEx;
using Karta.MapControlling;
using Karta.Scripting.Parameters;
using Maperitive.Gui.Forms;
using Maperitive.Gui.Presenters;
using Maperitive.Gui.Presenters.AppUpdatePresenters;
using Maperitive.Gui.Presenters.Notices;
using Maperitive.Gui.Services;
using Maperitive.Gui.Views;
using Maperitive.Gui.Views.Notices;
using IInstallNewVersionNotice = Maperitive.Gui.Presenters.AppUpdatePresenters.IInstallNewVersionNotice;
using INewAppVersionNotice = Maperitive.Gui.Presenters.AppUpdatePresenters.INewAppVersionNotice;
using Maperitive.Gui.WinFormsStuff;
using Maperitive.Scripting;
using Maperitive.Services;
using TreasureChest;
using Maperitive.Updating;

namespace Maperitive.ChestInfrastructure
{
    public class MaperitiveGuiExtension : ChestExtensionBase
    {
        /// <summary>
        /// Supplied by the caller; every view registration below goes through it rather than
        /// through the chest directly.
        /// </summary>
        private readonly DeskaMvpExtension deskaMvpExtension;

        public MaperitiveGuiExtension(DeskaMvpExtension deskaMvpExtension)
        {
            this.deskaMvpExtension = deskaMvpExtension;
        }

        public override void Initialize(IChestMaster chest)
        {
            base.Initialize(chest);

            chest.Add<IMainAppPresenter, MaperitiveMainPresenter>()
                .Add<IMainAppView, IMaperitiveMainView, MaperitiveMainForm>()
                .Add<IMaperitiveDesktop, MaperitiveDesktop>()
                .Add<IMapContextMenuPresenter, MapContextMenuPresenter, MapContextMenuPresenter>()
                .Add<IAppUpdateLauncher>();

            // Under Mono the external documentation browser is registered, otherwise the embedded
            // one; the lease on IApplicationInfo is disposed at the end of the block.
            using (Lease<IApplicationInfo> lease = Chest.Fetch<IApplicationInfo>())
            {
                if (lease.Instance.IsMono)
                {
                    chest.Add<IDocumentationBrowsing, ExternalDocumentationBrowsing>();
                }
                else
                {
                    chest.Add<IDocumentationBrowsing, EmbeddedDocumentationBrowsing>();
                }
            }

            this.deskaMvpExtension.DialogView<ErrorReportDialogPresenter, IErrorReportDialog, ErrorReportDialog>()
                .DialogView<IMandatoryUpdateDialogPresenter, MandatoryUpdateDialogPresenter, IMandatoryUpdateDialog, MandatoryUpdateDialog>();

            // The strings "Log" and "Toolbox" are passed to the two tabbed views; ICommandLog is
            // listed alongside ICommanderView for the commander view.
            this.deskaMvpExtension.SingletonView<LocationDisplayPresenter, ILocationDisplayView, LocationDisplayView>()
				.SingletonView<ApplicationStatusPresenter, IApplicationStatusView, ApplicationStatusView>()
				.SingletonView<ApplicationMenuPresenter, IApplicationMenuView, ApplicationMenuView>()
				.SingletonView<AppUpdatePresenter, IAppUpdateView, AppUpdateView>()
                .TabbedSingletonView<CommanderPresenter, ICommanderView, ICommandLog, CommanderView>("Log")
                .TabbedSingletonView<MapSourcesPresenter, IMapSourcesView, MapSourcesView>("Toolbox")
                .FloatingSingletonView<PropertiesPresenter, IEditorPresentersRegistry, IPropertiesView, PropertiesView>()
                .FloatingSingletonView<AssistantPresenter, IAssistantView, AssistantView>()
                .FloatingSingletonView<NewsPresenter, INewsView, NewsView>();

            this.deskaMvpExtension.DocumentView<TextDocumentPresenter, ITextDocumentView, TextDocumentView>()
                .DocumentView<HtmlDocumentPresenter, IHtmlDocumentView, HtmlDocumentView>()
                .DocumentView<RulesPresenter, IRulesView, RulesView>()
                .DocumentView<MapEditorPresenter, IMapEditorView, MapEditorView>();

            // MapDisplayController, MapContextMenuPresenter and NoticeboardPresenter are each
            // listed under an interface and their concrete type. IApplicationMenuEditor gets two
            // more implementations here, RecentScriptsHistory and WebMapsMenuEditor, alongside
            // RenderingRulesetsRegistry from MaperitiveExtension.
            chest.Add<IMapDisplayController, MapDisplayController, MapDisplayController>()
				.Add<MenuStrip, MenuStripEx>()
                .Add<INoticeboard, NoticeboardPresenter, NoticeboardPresenter>()
                .Add<INoticeboardView, NoticeboardView>()
                .Add<IRecentScriptsHistory, IApplicationMenuEditor, RecentScriptsHistory>()
                .Add<IApplicationMenuEditor, WebMapsMenuEditor>();

            // transients
            chest.AddTransient<ICommonNotice>()
				.AddTransient<IInstallNewVersionNotice>()
				.AddTransient<IIntroNotice>()
				.AddTransient<IMapDisplayControllerTimer>()
				.AddTransient<INewAppVersionNotice>()
				.AddTransient<ICommonTopNoticeView>()
				.AddTransient<IIntroNoticeView>()
				.AddTransient<IKeyboardShortcutsProvider, MaperitiveShortcutsProvider>();

            // The dictionary instance is added to the chest before its entries are filled; since
            // the same object is registered, the entries added afterwards belong to the registered
            // dictionary.
            RegisterTextDictionary(chest);

            RegisterTypeConverters();

            // Both scans run after all registrations above, since they fetch registries and add
            // further services.
            TurnOnObjectEditingPresenterAutoDetection();
            TurnOnPropertyTypesAutoRegistration();
        }

        /// <summary>
        /// Keys follow a dotted pattern such as Icon.Assistant.Docs.Back.Title, pairing a Title and
        /// a Tooltip key for toolbar buttons; all texts are English.
        /// </summary>
        private static void RegisterTextDictionary(IChestFilling chest)
        {
            var dict = new SimpleTextDictionary();
            chest.AddInstance<ITextDictionary>(dict);

            dict.Add("Icon.MapSource.Remove", "Remove the map source from the map");
            dict.Add("Icon.MapSource.MoveUp", "Move the map source up in the list");
            dict.Add("Icon.MapSource.MoveDown", "Move the map source down in the list");
            dict.Add("Icon.MapSource.ZoomBounds", "Zoom to map source extents");

            dict.Add("Icon.Assistant.Docs.Home.Title", "Home");
            dict.Add("Icon.Assistant.Docs.Home.Tooltip", "Move to the documentation home");
            dict.Add("Icon.Assistant.Docs.Back.Title", "Back");
            dict.Add("Icon.Assistant.Docs.Back.Tooltip", "Move one page back");
            dict.Add("Icon.Assistant.Docs.Forward.Title", "Forward");
            dict.Add("Icon.Assistant.Docs.Forward.Tooltip", "Move one page forward");

            dict.Add("Icon.Assistant.Command.Help.Title", "Help");
            dict.Add("Icon.Assistant.Command.Help.Tooltip", "Get the documentation for the selected command");
            dict.Add("Icon.Assistant.Maperipy.Copy", "Copy the selected code element to the clipboard");

            dict.Add("Text.ErrorDialog.ShouldUpdate",
                     "You are not using the latest version of Maperitive. Please update before submitting bug reports. Thanks.");

            dict.Add("Tooltip.MapSource", "Click on the star to show or hide the map source");
        }

        /// <summary>
        /// Registers converters for Bounds2, PointD2 and PaperMargins with the shared registry,
        /// releasing the lease after the three calls.
        /// </summary>
        private void RegisterTypeConverters()
        {
            using (Lease<ITypeConvertersRegistry> lease = Chest.Fetch<ITypeConvertersRegistry>())
            {
                lease.Instance.RegisterTypeConverter<Bounds2, Bounds2TypeConverter>();
                lease.Instance.RegisterTypeConverter<PointD2, PointD2TypeConverter>();
                lease.Instance.RegisterTypeConverter<PaperMargins, PaperMarginsTypeConverter>();
            }
        }

        /// <summary>
        /// Finds each IEditorPresenter implementation whose direct base class is a constructed
        /// EditorPresenterBase&lt;T&gt;. It registers that type in the chest, fetches an instance
        /// and registers it with the editor presenter registry under T. For a class Foo :
        /// EditorPresenterBase&lt;Bounds2&gt;, Bounds2 becomes the key. Classes reaching
        /// EditorPresenterBase only through an intermediate class are skipped, because only
        /// BaseType is checked.
        /// </summary>
        private void TurnOnObjectEditingPresenterAutoDetection()
        {
            using (Lease<IEditorPresentersRegistry> lease = Chest.Fetch<IEditorPresentersRegistry>())
            {
                var baseType = typeof(EditorPresenterBase<>);

                foreach (var type in this.Chest.ReflectionExplorer.FindImplementationsOfTypes(typeof(IEditorPresenter)))
                {
                    // Interfaces and Object have no base type, so this guard keeps the checks
                    // below from dereferencing null.
                    if (type.BaseType == null)
                    {
                        continue;
                    }

                    if (!type.BaseType.IsGenericType)
                    {
                        continue;
                    }

                    if (type.BaseType.GetGenericTypeDefinition() != baseType)
                    {
                        continue;
                    }

                    Chest.Add(type);

                    var editorPresenter = (IEditorPresenter)Chest.Fetch(type).Instance;

                    // GetGenericArguments()[0] is T from EditorPresenterBase<T>, the edited type
                    // the presenter is registered under.
                    lease.Instance.RegisterEditorPresenter(type.BaseType.GetGenericArguments()[0], editorPresenter);
                }
            }
        }

        /// <summary>
        /// Creates a handler for each ITypeHandler implementation through the factory and registers
        /// it; a type the factory cannot build throws ChestException and is skipped, so the
        /// remaining types are still processed.
        /// </summary>
        private void TurnOnPropertyTypesAutoRegistration()
        {
            using (Lease<ITypeHandlersRegistry> lease = Chest.Fetch<ITypeHandlersRegistry>())
            using (Lease<ITypeHandlersFactory> fl = Chest.Fetch<ITypeHandlersFactory>())
            {
                foreach (var type in this.Chest.ReflectionExplorer.FindImplementationsOfTypes(typeof(ITypeHandler)))
                {
                    try
                    {
                        var handler = fl.Instance.CreateTypeHandler(type);
                        lease.Instance.RegisterTypeHandler(handler);
                    }
                    catch (ChestException)
                    {
                        // no biggie, can't instantiate...
                    }
                }
            }
        }
    }
}
