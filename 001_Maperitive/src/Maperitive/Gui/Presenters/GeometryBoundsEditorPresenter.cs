/*
 * Property editor for a geometry bounds scripting parameter, exposing one Bounds property under
 * the Position category. Reads come straight from the parameter's rectangular bounds. Writes build
 * new normalized bounds that keep the old SRID. They apply them by running a
 * SetRectGeometryBoundsCommand through ScriptExecutor instead of changing the parameter in place.
 */
using System;
using Brejc.Common.Commands;
using Brejc.Geometry;
using Deska.AutoGui.PropertyEditing;
using Deska.Mvp;
using Karta.Commands;
using Karta.Scripting;
using Karta.Scripting.Parameters;

namespace Maperitive.Gui.Presenters
{
    public class GeometryBoundsEditorPresenter : EditorPresenterBase<GeometryBoundsScriptingParameter>
    {
        private const string PropertyBounds = "Bounds";

        public override string ObjectTypeName
        {
            get { return "Geometry Bounds"; }
        }

        public override object GetPropertyValue(string propertyId)
        {
            if (propertyId == PropertyBounds)
            {
                // Assumes the fetched bounds are rectangular; the cast throws InvalidCastException
                // otherwise. Any property id other than Bounds returns null.
                return ((RectangularGeometryBounds) Obj.FetchGeometryBounds()).Bounds;
            }

            return null;
        }

        public override void SetPropertyValue(string propertyId, object value)
        {
            // The old bounds are fetched before the id check so their SRID can carry over to the
            // new bounds. Unlike the getter, an unknown id throws NotSupportedException.
            RectangularGeometryBounds oldBounds = (RectangularGeometryBounds) Obj.FetchGeometryBounds();
            RectangularGeometryBounds newBounds;

            if (propertyId == PropertyBounds)
            {
                Bounds2 bounds = (Bounds2)value;
                bounds.Normalize();
                newBounds = new RectangularGeometryBounds(oldBounds.Srid, bounds);
            }
            else
            {
                throw new NotSupportedException();
            }

            SetRectGeometryBoundsCommand command = new SetRectGeometryBoundsCommand(Obj, newBounds);
            ScriptExecutor.ExecuteCommand(command);

        }

        protected override void BuildDefinition(EditorDefinitionBuilder builder)
        {
            builder.UseCategory("Position")
                .Add<Bounds2>(PropertyBounds)
                .Description("The extents of geometry bounds.")
                .Finish();
        }
    }
}
