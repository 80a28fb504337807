/*
 * Holds a text document's title, optional file name and contents as read-only values and exposes
 * them through IDocument. The document ID is "TextDocument_" followed by the file name when one is
 * given, or by the title otherwise. Two documents with the same file name, or the same title and
 * no file name, therefore get equal IDs.
 */
using Brejc.Common.Documents;

namespace Maperitive.Gui.Models
{
    /// <summary>
    /// A simple class representing a text document. 
    /// </summary>
    public class TextDocument : IDocument
    {
        private readonly string documentId;
        private readonly string documentTitle;
        private readonly string fileName;
        private readonly string contents;

        public TextDocument(string documentTitle, string fileName, string contents)
        {
            this.documentTitle = documentTitle;
            this.fileName = fileName;
            this.contents = contents;
            documentId = "TextDocument_"+fileName;
        }

        /// <summary>
        /// This constructor leaves FileName null.
        /// </summary>
        public TextDocument(string documentTitle, string contents)
        {
            this.documentTitle = documentTitle;
            this.contents = contents;
            documentId = "TextDocument_" + documentTitle;
        }

        public string FileName
        {
            get
            {
                return fileName;
            }
        }

        public string Contents
        {
            get
            {
                return contents;
            }
        }

        #region IDocument Members

        public string DocumentId
        {
            get { return documentId; }
        }

        public string DocumentTitle
        {
            get { return documentTitle; }
        }

        #endregion
    }
}
