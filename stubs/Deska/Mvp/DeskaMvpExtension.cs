// Stand-in for the missing Deska framework: the chest extension that registers Deska's services and the program's views.
using Deska.Infrastructure;
using Deska.Scripting;
using Deska.Texo;
using Deska.Texo.WinForms;
using Deska.Texo.WinForms.PropertyGridding;
using Deska.Theming;
using TreasureChest;

namespace Deska.Mvp
{
    public class DeskaMvpExtension : ChestExtensionBase
    {
        private readonly DeskaViewsRegistry viewsRegistry = new DeskaViewsRegistry();

        public override void Initialize(IChestMaster chest)
        {
            base.Initialize(chest);
            chest.AddInstance(this.viewsRegistry)
                .Add<ISyncContext, SyncContextWrapper>()
                .Add<IKeyboardHandler, KeyboardHandler>()
                .Add<IClipboard, WinFormsClipboard>()
                .Add<IThemeProvider, ThemeProvider>()
                .Add<IViewsManager, ViewsManager>()
                .Add<IDialogsRunner, DialogsRunner>()
                .Add<ITexoFactory, WinFormsTexoFactory>()
                .Add<ITexoFactoryOfFactories, WinFormsTexoFactoryOfFactories>()
                .Add<ITexoAutoFactory, WinFormsTexoAutoFactory>()
                .Add<ITypeConvertersRegistry, TypeConvertersRegistry>()
                .AddTransient<IScriptWriter, ScriptWriter>();
        }

        public DeskaMvpExtension SingletonView<TPresenter, TView, TViewImpl>()
            where TViewImpl : TView
        {
            this.Chest.Add<TPresenter>().Add<TView, TViewImpl>();
            return this;
        }

        public DeskaMvpExtension TabbedSingletonView<TPresenter, TView, TViewImpl>(string tabName)
            where TViewImpl : TView
        {
            this.Chest.Add<TPresenter>().Add<TView, TViewImpl>();
            this.viewsRegistry.RegisterPlacement(typeof(TPresenter), DockablePanelPlacement.Tabbed, tabName);
            return this;
        }

        public DeskaMvpExtension TabbedSingletonView<TPresenter, TView, TExtraViewService, TViewImpl>(string tabName)
            where TViewImpl : TView, TExtraViewService
        {
            this.Chest.Add<TPresenter>().Add<TView, TExtraViewService, TViewImpl>();
            this.viewsRegistry.RegisterPlacement(typeof(TPresenter), DockablePanelPlacement.Tabbed, tabName);
            return this;
        }

        public DeskaMvpExtension FloatingSingletonView<TPresenter, TView, TViewImpl>()
            where TViewImpl : TView
        {
            this.Chest.Add<TPresenter>().Add<TView, TViewImpl>();
            this.viewsRegistry.RegisterPlacement(typeof(TPresenter), DockablePanelPlacement.Floating, null);
            return this;
        }

        public DeskaMvpExtension FloatingSingletonView<TPresenter, TExtraPresenterService, TView, TViewImpl>()
            where TPresenter : TExtraPresenterService
            where TViewImpl : TView
        {
            this.Chest.Add<TExtraPresenterService, TPresenter, TPresenter>().Add<TView, TViewImpl>();
            this.viewsRegistry.RegisterPlacement(typeof(TPresenter), DockablePanelPlacement.Floating, null);
            return this;
        }

        public DeskaMvpExtension DocumentView<TPresenter, TView, TViewImpl>()
            where TViewImpl : TView
        {
            this.Chest.AddTransient<TPresenter>().AddTransient<TView, TViewImpl>();
            return this;
        }

        public DeskaMvpExtension DialogView<TPresenter, TView, TViewImpl>()
            where TViewImpl : TView
        {
            this.Chest.AddTransient<TPresenter>().AddTransient<TView, TViewImpl>();
            return this;
        }

        public DeskaMvpExtension DialogView<TPresenterService, TPresenter, TView, TViewImpl>()
            where TPresenter : TPresenterService
            where TViewImpl : TView
        {
            this.Chest.AddTransient<TPresenterService, TPresenter>().AddTransient<TPresenter>().AddTransient<TView, TViewImpl>();
            return this;
        }
    }
}
