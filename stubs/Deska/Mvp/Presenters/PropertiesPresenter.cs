// Stand-in for the missing Deska framework: the Properties window presenter, which edits the selected object.
using System;
using System.Collections;
using System.Collections.Generic;
using Brejc.Common.Events;
using Deska.Mvp.Views;
using Deska.Scripting;
using Karta.Elements.Analysis;

namespace Deska.Mvp.Presenters
{
    // Edits the objects selected elsewhere (such as map sources) with the editor presenter registered for their type.
    public class PropertiesPresenter : DockablePresenterBase<IPropertiesView>, IEditorPresentersRegistry, IListener<ObjectsSelectedEvent>
    {
        public const string LayoutSettingsPrefix = "gui.layout.properties.";

        private readonly Dictionary<Type, IEditorPresenter> editorPresenters = new Dictionary<Type, IEditorPresenter>();
        private readonly IScriptExecutor scriptExecutor;
        private IEnumerable selectedObjects = new object[0];

        public PropertiesPresenter(IPropertiesView view, IScriptExecutor scriptExecutor)
            : base(view, LayoutSettingsPrefix, "Properties", false)
        {
            this.scriptExecutor = scriptExecutor;
        }

        public void RegisterEditorPresenter(Type objectType, IEditorPresenter editorPresenter)
        {
            editorPresenter.ScriptExecutor = this.scriptExecutor;
            this.editorPresenters[objectType] = editorPresenter;
        }

        public void HandleEvent(ObjectsSelectedEvent message)
        {
            this.selectedObjects = message.SelectedObjects;
            if (((IDockablePresenter)this).IsBuilt)
            {
                this.EditObjects(this.selectedObjects);
            }
        }

        protected override void AfterBuild()
        {
            base.AfterBuild();
            this.EditObjects(this.selectedObjects);
        }

        // Shows the first of the objects whose type has an editor presenter.
        private void EditObjects(IEnumerable objects)
        {
            foreach (object obj in objects)
            {
                foreach (KeyValuePair<Type, IEditorPresenter> pair in this.editorPresenters)
                {
                    if (pair.Key.IsInstanceOfType(obj))
                    {
                        pair.Value.EditedObject = obj;
                        this.View.ShowObject(pair.Value);
                        return;
                    }
                }
            }

            this.View.ShowNothing();
        }
    }
}
