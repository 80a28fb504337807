// Stand-in for the missing Deska framework: the presenter bases of screens, dockable views, documents and dialogs.
using System;
using System.Windows.Forms;
using Brejc.Common.Documents;
using Brejc.Common.Events;
using Brejc.Common.Props;
using Deska.EventHandling;

namespace Deska.Mvp
{
    public interface IScreenPresenter : IDisposable
    {
    }

    public interface IDialogPresenter
    {
        string Run();
    }

    public interface IMainAppPresenter
    {
        void Run();
    }

    // A dialog view that shows itself modally (picking its owner window and the GUI thread) and returns its result.
    public interface IDialogView : IView
    {
        string Run();
    }

    // Lets the views manager reach the view of any presenter.
    internal interface IScreenPresenterView
    {
        object ViewObject { get; }
    }

    public abstract class ScreenPresenterBase<TView> : IScreenPresenter, IScreenPresenterView
    {
        private readonly TView view;

        protected ScreenPresenterBase(TView view)
        {
            this.view = view;
        }

        protected TView View
        {
            get { return this.view; }
        }

        object IScreenPresenterView.ViewObject
        {
            get { return this.view; }
        }

        public void Dispose()
        {
            this.DisposeOfManagedResources();
            GC.SuppressFinalize(this);
        }

        protected virtual void DisposeOfManagedResources()
        {
            IDisposable disposable = this.view as IDisposable;
            if (disposable != null)
            {
                disposable.Dispose();
            }
        }
    }

    // What the views manager needs from a presenter whose view lives in a dockable panel.
    internal interface IDockablePresenter
    {
        bool IsBuilt { get; }

        string LayoutSettingsPrefix { get; }

        string Title { get; }

        IDockablePanel Panel { get; }

        void BuildInto(IDockablePanel panel);

        void GetDefaultWindowLayout(out int? x, out int? y, out int? width, out int? height);
    }

    public abstract class DockablePresenterBase<TView> : ScreenPresenterBase<TView>, IUserSettingsConsumer, IDockablePresenter
        where TView : IDockableView
    {
        private readonly string layoutSettingsPrefix;
        private readonly string title;
        private IDockablePanel panel;

        protected DockablePresenterBase(TView view)
            : this(view, null, null, true)
        {
        }


        protected DockablePresenterBase(TView view, string layoutSettingsPrefix, string title, bool visibleByDefault)
            : base(view)
        {
            this.layoutSettingsPrefix = layoutSettingsPrefix;
            this.title = title;
        }

        bool IDockablePresenter.IsBuilt
        {
            get { return this.panel != null; }
        }

        string IDockablePresenter.LayoutSettingsPrefix
        {
            get { return this.layoutSettingsPrefix; }
        }

        string IDockablePresenter.Title
        {
            get { return this.title; }
        }

        IDockablePanel IDockablePresenter.Panel
        {
            get { return this.panel; }
        }

        public virtual void ConsumeSettings(PropertiesSchemaBuilder schemaBuilder, IUserSettings settings)
        {
        }

        public virtual void PersistSettings(IUserSettings settings)
        {
        }

        void IDockablePresenter.BuildInto(IDockablePanel dockablePanel)
        {
            this.panel = dockablePanel;
            this.View.Build(dockablePanel);
            this.AfterBuild();
        }

        void IDockablePresenter.GetDefaultWindowLayout(out int? x, out int? y, out int? width, out int? height)
        {
            this.FillDefaultWindowLayout(out x, out y, out width, out height);
        }

        protected virtual void AfterBuild()
        {
        }

        protected virtual void FillDefaultWindowLayout(out int? x, out int? y, out int? width, out int? height)
        {
            x = null;
            y = null;
            width = null;
            height = null;
        }
    }

    internal interface IDocumentPresenter
    {
        void SetDocument(IDocument document);
    }

    public abstract class DockableDocumentPresenterBase<TDocument, TView> : DockablePresenterBase<TView>, IDocumentPresenter
        where TDocument : class
        where TView : IDockableView
    {
        private TDocument document;

        protected DockableDocumentPresenterBase(TView view)
            : base(view)
        {
        }

        public TView OwnedView
        {
            get { return this.View; }
        }

        protected TDocument CastDocument
        {
            get { return this.document; }
        }

        public virtual void SetDocument(IDocument document)
        {
            this.document = (TDocument)document;
        }
    }

    public abstract class DialogPresenterBase<TView> : ScreenPresenterBase<TView>, IDialogPresenter
        where TView : IView
    {
        protected DialogPresenterBase(TView view)
            : base(view)
        {
        }

        protected abstract string DialogId { get; }

        public virtual string Run()
        {
            IDialogView dialogView = this.View as IDialogView;
            if (dialogView != null)
            {
                return dialogView.Run();
            }

            return ((Form)(object)this.View).ShowDialog().ToString();
        }
    }

    // The GUI is in task running mode between the ApplicationMenuOpened and ApplicationMenuClosed events.
    public abstract class MainAppPresenterBase<TView> : ScreenPresenterBase<TView>, IMainAppPresenter, IListener<GenericGuiEvent>
        where TView : IMainAppView
    {
        protected MainAppPresenterBase(TView view, IEventAggregator eventAggregator)
            : base(view)
        {
            view.Shown += this.OnShown;
            eventAggregator.Subscribe(this);
            eventAggregator.Subscribe(view);
        }

        protected bool InTaskRunningMode { get; set; }

        public virtual void Run()
        {
            Application.Run((Form)(object)this.View);
        }

        public void HandleEvent(GenericGuiEvent message)
        {
            if (message.EventType == GenericGuiEventType.ApplicationMenuOpened)
            {
                this.InTaskRunningMode = true;
            }
            else if (message.EventType == GenericGuiEventType.ApplicationMenuClosed)
            {
                this.InTaskRunningMode = false;
            }
        }

        protected virtual void OnShown(object sender, EventArgs e)
        {
        }
    }
}
