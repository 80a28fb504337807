/*
 * Property editor for a map data layer with one boolean property, Visible. The property reads and
 * writes the layer's IsVisible directly, without a command.
 */
using System.Collections.Generic;
using Deska.AutoGui.PropertyEditing;
using Deska.Mvp;
using Karta;

namespace Maperitive.Gui.Presenters
{
    public class MapSourcesEditorPresenter : EditorPresenterBase<IMapDataLayer>
    {
        #region Param name constants

        private const string PropertyVisible = "Visible";

        #endregion

        public override string ObjectTypeName
        {
            get
            {
                return "Map Source";
            }
        }

        public override object GetPropertyValue(string propertyId)
        {
            if (propertyId == PropertyVisible)
            {
                return Obj.IsVisible;
            }
            else
            {
                // Getter and setter both reject any id other than Visible with
                // KeyNotFoundException.
                throw new KeyNotFoundException();
            }
        }

        public override void SetPropertyValue(string propertyId, object value)
        {
            if (propertyId == PropertyVisible)
            {
                // The value must be a boxed bool; anything else throws InvalidCastException.
                Obj.IsVisible = (bool)value;
            }
            else
            {
                throw new KeyNotFoundException();
            }
        }

        protected override void BuildDefinition(EditorDefinitionBuilder builder)
        {
            builder.Add<bool>(PropertyVisible)
                .Description("Determines whether the map source is shown on the map.")
                .Finish();
        }
    }
}
