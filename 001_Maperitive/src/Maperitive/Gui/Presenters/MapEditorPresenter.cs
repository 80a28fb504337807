/*
 * Presenter pairing a map paint document with its map editor view through the dockable document
 * base.
 */
using Deska.Mvp;
using Karta.Painting.DocPainting;
using Maperitive.Gui.Views;

namespace Maperitive.Gui.Presenters
{
    public class MapEditorPresenter : DockableDocumentPresenterBase<MapPaintDocument, IMapEditorView>
    {
        public MapEditorPresenter(IMapEditorView view)
            : base(view)
        {
        }
    }
}
