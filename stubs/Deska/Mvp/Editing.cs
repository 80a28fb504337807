// Stand-in for the missing Deska framework: presenters that edit the properties of one kind of object.
using System;
using System.Collections.Generic;
using Deska.AutoGui.PropertyEditing;
using Deska.Scripting;

namespace Deska.Mvp
{
    public interface IEditorPresenter
    {
        string ObjectTypeName { get; }

        IScriptExecutor ScriptExecutor { get; set; }

        object EditedObject { get; set; }

        IList<EditorPropertyDefinition> ListProperties();

        object GetPropertyValue(string propertyId);

        void SetPropertyValue(string propertyId, object value);
    }

    public interface IEditorPresentersRegistry
    {
        void RegisterEditorPresenter(Type objectType, IEditorPresenter editorPresenter);
    }

    public abstract class EditorPresenterBase<T> : IEditorPresenter
    {
        private T obj;

        public abstract string ObjectTypeName { get; }

        public IScriptExecutor ScriptExecutor { get; set; }

        public object EditedObject
        {
            get { return this.obj; }
            set { this.obj = (T)value; }
        }

        protected T Obj
        {
            get { return this.obj; }
        }

        public IList<EditorPropertyDefinition> ListProperties()
        {
            EditorDefinitionBuilder builder = new EditorDefinitionBuilder();
            this.BuildDefinition(builder);
            return builder.Properties;
        }

        public abstract object GetPropertyValue(string propertyId);

        public abstract void SetPropertyValue(string propertyId, object value);

        protected abstract void BuildDefinition(EditorDefinitionBuilder builder);
    }
}
