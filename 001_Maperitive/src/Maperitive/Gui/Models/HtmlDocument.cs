/*
 * Holds an HTML document for the GUI's document system: a title, an id, and either inline contents
 * (with or without a file name) or a Uri location. Each constructor fills only its own fields and
 * leaves the rest null.
 */
using System;
using Brejc.Common.Documents;

namespace Maperitive.Gui.Models
{
    public class HtmlDocument : IDocument
    {
        private readonly string documentId;
        private readonly string documentTitle;
        private readonly Uri location;
        private readonly string fileName;
        private readonly string contents;

        public HtmlDocument(string documentTitle, string fileName, string contents)
        {
            this.documentTitle = documentTitle;
            this.fileName = fileName;
            this.contents = contents;
            // The id is built from the file name, so two documents made from the same file name
            // share a DocumentId; the other two constructors build it from the title instead.
            this.documentId = "TextDocument_" + fileName;
        }

        public HtmlDocument(string documentTitle, string contents)
        {
            this.documentTitle = documentTitle;
            this.contents = contents;
            this.documentId = "TextDocument_" + documentTitle;
        }

        /// <summary>
        /// For a location-based document, FileName and Contents stay null, so consumers must read
        /// Location.
        /// </summary>
        public HtmlDocument(string documentTitle, Uri location)
        {
            this.documentTitle = documentTitle;
            this.location = location;
            this.documentId = "TextDocument_" + documentTitle;
        }

        public string FileName
        {
            get { return this.fileName; }
        }

        public string Contents
        {
            get { return this.contents; }
        }

        public string DocumentId
        {
            get { return this.documentId; }
        }

        public string DocumentTitle
        {
            get { return this.documentTitle; }
        }

        public Uri Location
        {
            get { return this.location; }
        }
    }
}
