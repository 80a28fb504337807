// Stand-in for the missing Deska framework: shows screens, dockable views, documents and dialogs through their presenters.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Brejc.Common.Documents;
using Brejc.Common.Events;
using Brejc.Common.Props;
using Deska.Infrastructure;
using Deska.Texo;
using Deska.Texo.WinForms;
using TreasureChest;

namespace Deska.Mvp
{
    public interface IViewsManager
    {
        void ShowView<TPresenter>();

        void HideView<TPresenter>();

        void ShowDocument<TPresenter>(IDocument document);

        void ShowDocument<TPresenter>(IDocument document, Action<TPresenter> presenterAction);
    }

    public interface IDialogsRunner
    {
        string Run<TPresenter>(Action<TPresenter> presenterAction) where TPresenter : IDialogPresenter;
    }

    // Where each registered dockable presenter's view goes (filled by DeskaMvpExtension).
    public class DeskaViewsRegistry
    {
        private readonly Dictionary<Type, KeyValuePair<DockablePanelPlacement, string>> placements =
            new Dictionary<Type, KeyValuePair<DockablePanelPlacement, string>>();

        public void RegisterPlacement(Type presenterType, DockablePanelPlacement placement, string tabName)
        {
            this.placements[presenterType] = new KeyValuePair<DockablePanelPlacement, string>(placement, tabName);
        }

        public KeyValuePair<DockablePanelPlacement, string> GetPlacement(Type presenterType)
        {
            KeyValuePair<DockablePanelPlacement, string> placement;
            if (this.placements.TryGetValue(presenterType, out placement))
            {
                return placement;
            }

            return new KeyValuePair<DockablePanelPlacement, string>(DockablePanelPlacement.Floating, null);
        }
    }

    // Shows views through their presenters. Floating views also follow their "<prefix>visible" user setting.
    public class ViewsManager : IViewsManager, IListener<PropertiesEventArgs>
    {
        private readonly IChestMaster chest;
        private readonly DeskaViewsRegistry viewsRegistry;
        private readonly Dictionary<string, Type> presenterTypesByVisibilitySetting = new Dictionary<string, Type>();
        private IDesktop desktop;

        public ViewsManager(IChestMaster chest, DeskaViewsRegistry viewsRegistry)
        {
            this.chest = chest;
            this.viewsRegistry = viewsRegistry;
            IEventAggregator eventAggregator = this.FetchEventAggregator();
            if (eventAggregator != null)
            {
                eventAggregator.Subscribe(this);
            }
        }

        public void ShowView<TPresenter>()
        {
            this.ShowView(typeof(TPresenter));
        }

        public void HideView<TPresenter>()
        {
            this.HideView(typeof(TPresenter));
        }

        public void ShowDocument<TPresenter>(IDocument document)
        {
            this.ShowDocument<TPresenter>(document, null);
        }

        public void ShowDocument<TPresenter>(IDocument document, Action<TPresenter> presenterAction)
        {
            if (!this.IsRegistered(typeof(TPresenter)))
            {
                return;
            }

            TPresenter presenter = this.chest.Fetch<TPresenter>().Instance;
            this.SubscribeToEvents(presenter);
            IDockablePresenter dockable = (IDockablePresenter)presenter;
            dockable.BuildInto(this.FetchDesktop().CreateDockablePanel(DockablePanelPlacement.Document, null, null));
            if (presenterAction != null)
            {
                presenterAction(presenter);
            }

            ((IDocumentPresenter)presenter).SetDocument(document);
            dockable.Panel.ShowPanel();
        }

        public void HandleEvent(PropertiesEventArgs message)
        {
            // showing a view may remember its setting, so go over a copy
            foreach (KeyValuePair<string, Type> pair in this.presenterTypesByVisibilitySetting.ToList())
            {
                if (message.HasOneOf(pair.Key))
                {
                    bool visible = message.Properties.GetRequired<bool>(pair.Key);
                    Type presenterType = pair.Value;
                    this.chest.Fetch<ISyncContext>().Instance.Post(() =>
                    {
                        if (visible)
                        {
                            this.ShowView(presenterType);
                        }
                        else
                        {
                            this.HideView(presenterType);
                        }
                    });
                }
            }
        }

        private void ShowView(Type presenterType)
        {
            if (!this.IsRegistered(presenterType))
            {
                return;
            }

            object presenter = this.chest.Fetch(presenterType).Instance;
            IDockablePresenter dockable = presenter as IDockablePresenter;
            if (dockable == null)
            {
                this.SubscribeToEvents(presenter);
                return;
            }

            if (!dockable.IsBuilt)
            {
                this.SubscribeToEvents(presenter);
                this.RememberVisibilitySetting(presenterType, dockable);
                KeyValuePair<DockablePanelPlacement, string> placement = this.viewsRegistry.GetPlacement(presenterType);
                ContentPanelRecorder panel = new ContentPanelRecorder(this.FetchDesktop().CreateDockablePanel(placement.Key, placement.Value, dockable.Title));
                dockable.BuildInto(panel);
                if (placement.Key == DockablePanelPlacement.Floating)
                {
                    ApplyDefaultWindowLayout(dockable, panel.ContentPanel);
                    this.ClearVisibilitySettingOnClose(dockable, panel.ContentPanel);
                }
            }

            dockable.Panel.ShowPanel();
        }

        private void HideView(Type presenterType)
        {
            if (!this.IsRegistered(presenterType))
            {
                return;
            }

            object presenter = this.chest.Fetch(presenterType).Instance;
            this.SubscribeToEvents(presenter);
            IDockablePresenter dockable = presenter as IDockablePresenter;
            if (dockable != null)
            {
                this.RememberVisibilitySetting(presenterType, dockable);
                if (dockable.IsBuilt)
                {
                    dockable.Panel.HidePanel();
                }
            }
        }

        // Gives a floating window the position and size its presenter asks for.
        private static void ApplyDefaultWindowLayout(IDockablePresenter dockable, ITexoPanel contentPanel)
        {
            Form window = WindowOf(contentPanel);
            if (window == null)
            {
                return;
            }

            int? x, y, width, height;
            dockable.GetDefaultWindowLayout(out x, out y, out width, out height);
            if (width.HasValue && height.HasValue)
            {
                window.Size = new Size(width.Value, height.Value);
            }

            if (x.HasValue && y.HasValue)
            {
                window.StartPosition = FormStartPosition.Manual;
                window.Location = new Point(x.Value, y.Value);
            }
        }

        // Closing a floating window by its close button clears its "<prefix>visible" setting, as the Window menu does.
        private void ClearVisibilitySettingOnClose(IDockablePresenter dockable, ITexoPanel contentPanel)
        {
            Form window = WindowOf(contentPanel);
            if (window == null || dockable.LayoutSettingsPrefix == null)
            {
                return;
            }

            window.FormClosing += (s, e) =>
            {
                if (e.CloseReason == CloseReason.UserClosing)
                {
                    this.chest.Fetch<IUserSettings>().Instance.SetValue(dockable.LayoutSettingsPrefix + "visible", false);
                }
            };
        }

        private static Form WindowOf(ITexoPanel contentPanel)
        {
            WinFormsTexoGuiElementBase element = contentPanel as WinFormsTexoGuiElementBase;
            return element != null ? element.Control.FindForm() : null;
        }

        private void RememberVisibilitySetting(Type presenterType, IDockablePresenter dockable)
        {
            if (dockable.LayoutSettingsPrefix != null)
            {
                this.presenterTypesByVisibilitySetting[dockable.LayoutSettingsPrefix + "visible"] = presenterType;
            }
        }

        // Presenters and views that listen to messages get them from the event aggregator.
        private void SubscribeToEvents(object presenter)
        {
            IEventAggregator eventAggregator = this.FetchEventAggregator();
            if (eventAggregator == null)
            {
                return;
            }

            eventAggregator.Subscribe(presenter);
            IScreenPresenterView screenPresenter = presenter as IScreenPresenterView;
            if (screenPresenter != null)
            {
                eventAggregator.Subscribe(screenPresenter.ViewObject);
            }
        }

        private IEventAggregator FetchEventAggregator()
        {
            return this.IsRegistered(typeof(IEventAggregator)) ? this.chest.Fetch<IEventAggregator>().Instance : null;
        }

        // Views exist only where their presenters are registered (the console registers none).
        private bool IsRegistered(Type serviceType)
        {
            return this.chest.ServicesRegistry.EnumerateRegistrationsForService(serviceType).Any();
        }

        // The desktop is registered under the program's own desktop interface, which derives from IDesktop.
        private IDesktop FetchDesktop()
        {
            if (this.desktop == null)
            {
                Type serviceType = typeof(IDesktop);
                foreach (Type implType in this.chest.ReflectionExplorer.FindImplementationsOfTypes(typeof(IDesktop)))
                {
                    foreach (Type interfaceType in implType.GetInterfaces())
                    {
                        if (typeof(IDesktop).IsAssignableFrom(interfaceType) && this.IsRegistered(interfaceType))
                        {
                            serviceType = interfaceType;
                        }
                    }
                }

                this.desktop = (IDesktop)this.chest.Fetch(serviceType).Instance;
            }

            return this.desktop;
        }
    }

    // Passes everything on to the desktop's panel, remembering the content panel the view asks for.
    internal class ContentPanelRecorder : IDockablePanel
    {
        private readonly IDockablePanel panel;

        public ContentPanelRecorder(IDockablePanel panel)
        {
            this.panel = panel;
        }

        public ITexoPanel ContentPanel { get; private set; }

        public ITexoPanel PrepareContentPanel(IView view, string title)
        {
            return this.ContentPanel = this.panel.PrepareContentPanel(view, title);
        }

        public ITexoPanel PrepareContentPanel(IView view, string title, bool closable)
        {
            return this.ContentPanel = this.panel.PrepareContentPanel(view, title, closable);
        }

        public void SetContentPanelIcon(string iconName)
        {
            this.panel.SetContentPanelIcon(iconName);
        }

        public void SetContentPanelTitle(IView view, string title)
        {
            this.panel.SetContentPanelTitle(view, title);
        }

        public void ShowPanel()
        {
            this.panel.ShowPanel();
        }

        public void HidePanel()
        {
            this.panel.HidePanel();
        }
    }

    public class DialogsRunner : IDialogsRunner
    {
        private readonly IChestMaster chest;

        public DialogsRunner(IChestMaster chest)
        {
            this.chest = chest;
        }

        // The dialog is made and run on the GUI thread, also when a task's thread asks for it.
        public string Run<TPresenter>(Action<TPresenter> presenterAction) where TPresenter : IDialogPresenter
        {
            return this.chest.Fetch<ISyncContext>().Instance.Run(() => this.RunHere(presenterAction));
        }

        private string RunHere<TPresenter>(Action<TPresenter> presenterAction) where TPresenter : IDialogPresenter
        {
            using (Lease<TPresenter> lease = this.chest.Fetch<TPresenter>())
            {
                if (presenterAction != null)
                {
                    presenterAction(lease.Instance);
                }

                return lease.Instance.Run();
            }
        }
    }
}
