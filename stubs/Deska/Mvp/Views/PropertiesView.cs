// Stand-in for the missing Deska framework: the Properties window, a property grid over an editor presenter.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using Deska.AutoGui.PropertyEditing;
using Deska.Texo.WinForms;

namespace Deska.Mvp.Views
{
    public interface IPropertiesView : IDockableView
    {
        void ShowObject(IEditorPresenter editorPresenter);

        void ShowNothing();
    }

    public class PropertiesView : DockableViewBase, IPropertiesView
    {
        private PropertyGrid propertyGrid;

        public override void Build(IDockablePanel container)
        {
            base.Build(container);
            WinFormsPanel panel = (WinFormsPanel)container.PrepareContentPanel(this, "Properties");
            this.propertyGrid = new PropertyGrid { Dock = DockStyle.Fill, ToolbarVisible = false };
            panel.Control.Controls.Add(this.propertyGrid);
        }

        public void ShowObject(IEditorPresenter editorPresenter)
        {
            this.propertyGrid.SelectedObject = new EditedObjectDescriptor(editorPresenter);
        }

        public void ShowNothing()
        {
            this.propertyGrid.SelectedObject = null;
        }

        // Shows the editor presenter's properties to the property grid as if they were the object's own.
        private class EditedObjectDescriptor : CustomTypeDescriptor
        {
            private readonly IEditorPresenter editorPresenter;

            public EditedObjectDescriptor(IEditorPresenter editorPresenter)
            {
                this.editorPresenter = editorPresenter;
            }

            public override string GetClassName()
            {
                return this.editorPresenter.ObjectTypeName;
            }

            public override PropertyDescriptorCollection GetProperties()
            {
                return new PropertyDescriptorCollection(
                    this.editorPresenter.ListProperties().Select(p => (PropertyDescriptor)new EditedPropertyDescriptor(this.editorPresenter, p)).ToArray());
            }

            public override PropertyDescriptorCollection GetProperties(Attribute[] attributes)
            {
                return this.GetProperties();
            }

            public override object GetPropertyOwner(PropertyDescriptor pd)
            {
                return this;
            }
        }

        private class EditedPropertyDescriptor : PropertyDescriptor
        {
            private readonly IEditorPresenter editorPresenter;
            private readonly EditorPropertyDefinition definition;

            public EditedPropertyDescriptor(IEditorPresenter editorPresenter, EditorPropertyDefinition definition)
                : base(definition.Id, BuildAttributes(definition))
            {
                this.editorPresenter = editorPresenter;
                this.definition = definition;
            }

            public override Type ComponentType
            {
                get { return typeof(EditedObjectDescriptor); }
            }

            public override bool IsReadOnly
            {
                get { return false; }
            }

            public override Type PropertyType
            {
                get { return this.definition.PropertyType; }
            }

            public override bool CanResetValue(object component)
            {
                return false;
            }

            public override object GetValue(object component)
            {
                return this.editorPresenter.GetPropertyValue(this.definition.Id);
            }

            public override void ResetValue(object component)
            {
            }

            public override void SetValue(object component, object value)
            {
                this.editorPresenter.SetPropertyValue(this.definition.Id, value);
            }

            public override bool ShouldSerializeValue(object component)
            {
                return false;
            }

            private static Attribute[] BuildAttributes(EditorPropertyDefinition definition)
            {
                List<Attribute> attributes = new List<Attribute>();
                if (definition.Category != null)
                {
                    attributes.Add(new CategoryAttribute(definition.Category));
                }

                if (definition.Description != null)
                {
                    attributes.Add(new DescriptionAttribute(definition.Description));
                }

                return attributes.ToArray();
            }
        }
    }
}
