namespace Maperitive.Gui.Presenters
{
	using Brejc.Common.Documents;
	using Deska.Mvp;
	using Maperitive.Gui.Models;
	using Maperitive.Gui.Views;
	
	/// <summary>
	/// Presenter class for the text document.
	/// </summary>
	public class TextDocumentPresenter : DockableDocumentPresenterBase<TextDocument, ITextDocumentView>
	{
		/// <summary>
		/// Creates a new text document presenter.
		/// </summary>
		/// <param name="view">The view of the presenter.</param>
		public TextDocumentPresenter(ITextDocumentView view)
			: base(view)
		{
		}

		/// <summary>
		/// Sets the document the presenter is to present.
		/// </summary>
		/// <param name="document">The document to present.</param>
		public override void SetDocument(IDocument document)
		{
			// The base call comes first; the title and text are then read through CastDocument.
			base.SetDocument(document);
			base.View.SetDocumentTitleAndText(base.CastDocument.DocumentTitle, base.CastDocument.Contents);
		}
	}
}
