// Stand-in for the missing Deska framework: the kinds of views and the desktop they are shown on.
using System;
using System.Windows.Forms;
using Deska.Texo;

namespace Deska.Mvp
{
    public interface IView : IDisposable
    {
    }

    public interface IDocumentView : IView
    {
    }

    public interface IDockableView : IView
    {
        void Build(IDockablePanel container);
    }

    public interface IMainAppView : IView
    {
        event EventHandler Shown;
    }

    // Where a dockable view is placed on the desktop.
    public enum DockablePanelPlacement
    {
        Tabbed,
        Floating,
        Document,
    }

    // The window a dockable view is built into: a tab of the desktop, a floating window or a document tab.
    public interface IDockablePanel
    {
        ITexoPanel PrepareContentPanel(IView view, string title);

        ITexoPanel PrepareContentPanel(IView view, string title, bool closable);

        void SetContentPanelIcon(string iconName);

        void SetContentPanelTitle(IView view, string title);

        void ShowPanel();

        void HidePanel();
    }

    public interface IDesktop
    {
        Form MainForm { get; }

        ITexoMenuStrip ApplicationMenu { get; }

        ITexoStatusStrip StatusStrip { get; }

        ITexoPanel NoticeboardPanel { get; }

        IDockablePanel CreateDockablePanel(DockablePanelPlacement placement, string tabName, string title);
    }

    public abstract class DockableViewBase : IDockableView
    {
        private IDockablePanel containerPanel;

        protected IDockablePanel ContainerPanel
        {
            get { return this.containerPanel; }
        }

        public virtual void Build(IDockablePanel container)
        {
            this.containerPanel = container;
        }

        public void Dispose()
        {
            this.DisposeOfManagedResources();
            GC.SuppressFinalize(this);
        }

        protected virtual void DisposeOfManagedResources()
        {
        }
    }
}
