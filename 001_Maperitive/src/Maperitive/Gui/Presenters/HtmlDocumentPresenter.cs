/*
 * Shows an HtmlDocument in a dockable view: a document with a Location is shown as an external
 * page, and any other is shown as its inline title and contents.
 */
using Brejc.Common.Documents;
using Deska.Mvp;
using Maperitive.Gui.Models;
using Maperitive.Gui.Views;

namespace Maperitive.Gui.Presenters
{
    public class HtmlDocumentPresenter : DockableDocumentPresenterBase<HtmlDocument, IHtmlDocumentView>
    {
        public HtmlDocumentPresenter(IHtmlDocumentView view)
            : base(view)
        {
        }

        public override void SetDocument(IDocument document)
        {
            // The base call goes first so that CastDocument refers to the newly set document.
            base.SetDocument(document);
            if (CastDocument.Location != null)
            {
                // Show the external web page.
                this.View.SetDocumentTitleAndLocation(CastDocument.DocumentTitle, CastDocument.Location);
            }
            else
            {
                // Without a location, the document's Contents string is rendered directly.
                this.View.SetDocumentTitleAndText(CastDocument.DocumentTitle, CastDocument.Contents);
            }
        }
    }
}
