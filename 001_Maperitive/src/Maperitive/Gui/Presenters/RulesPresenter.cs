/*
 * Shows a rendering ruleset's parsing report in a dockable document: setting the document fills
 * the view with the ruleset's name, location, text and parsing errors and selects the first error.
 * From then on, picking an error in the view highlights that error's line in the ruleset text.
 */
using System;
using System.Linq;
using Deska.Mvp;
using Deska.Infrastructure;
using Karta.MapControlling;
using Maperitive.Gui.Views;
using Maperitive.Gui.Models;
using Deska.Scripting;
using Deska.Texo.Menus;
using Brejc.Common.Events;
using Karta.DataSources.WebMaps;
using log4net;
using Brejc.Common.Parsing;
using System.IO;

namespace Maperitive.Gui.Presenters
{
    public class RulesPresenter : DockableDocumentPresenterBase<RenderingRulesetParsingReport, IRulesView>
    {
        public RulesPresenter(IRulesView view)
            : base(view)
        {
            view.ErrorSelected += new EventHandler(OnErrorSelected);
        }

        public override void SetDocument(Brejc.Common.Documents.IDocument document)
        {
            base.SetDocument(document);
            // The tab title uses only the file name of the ruleset location; for example,
            // "rules/default.mrules" gives "Rules (default.mrules)".
            string docName = string.Concat("Rules (", Path.GetFileName(base.CastDocument.RulesetLocation), ")");

            base.View.ShowRules(docName, base.CastDocument.RulesetLocation, base.CastDocument.RulesetText, base.CastDocument.ParsingErrors);
            base.View.SelectFirstError();
        }

        void OnErrorSelected(object sender, EventArgs e)
        {
            ParsingEvent parsingEvent = base.View.SelectedError;
            // SelectedError can be null when no error is selected, and in that case no line is
            // highlighted.
            if (parsingEvent != null)
            {
                base.View.HighlightRuleLine(parsingEvent.TextPosition.Line);
            }
        }
    }
}
