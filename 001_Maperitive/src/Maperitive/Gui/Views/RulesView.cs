/*
 * Displays a ruleset's text read-only, with lines that have parsing errors in red, and a list of
 * those errors below it. Selecting or activating an error raises ErrorSelected, and SelectedError
 * and HighlightRuleLine let a listener find the chosen error and move the text box to a line.
 * Build creates the label, the text box and the list, and must run before ShowRules or the other
 * members.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using Brejc.Common;
using Brejc.Common.Parsing;
using Deska.Mvp;
using Deska.Texo;
using Deska.Theming;

namespace Maperitive.Gui.Views
{
    [SuppressMessage(
        "Microsoft.Design",
        "CA1063:ImplementIDisposableCorrectly")]
    public class RulesView : DockableViewBase, IRulesView
    {
        private ITexoPanel contentPanel;
        private IListBox errorsList;
        private ITextBox rulesTextBox;
        private readonly ITexoFactoryOfFactories texoFactoryOfFactories;
        private readonly ITexoFactory texoFactory;
        private readonly IThemeProvider themeProvider;
        private ILabel rulesLocationLabel;

        public RulesView(ITexoFactoryOfFactories texoFactoryOfFactories, ITexoFactory texoFactory, IThemeProvider themeProvider)
        {
            this.texoFactoryOfFactories = texoFactoryOfFactories;
            this.texoFactory = texoFactory;
            this.themeProvider = themeProvider;
        }

        public event EventHandler ErrorSelected;

        /// <summary>
        /// Only the first selected error is returned; with no selection the result is null.
        /// </summary>
        public ParsingEvent SelectedError
        {
            get
            {
                IList<ParsingEvent> selectedNodes = errorsList.ListSelectedItems<ParsingEvent>();
                if (selectedNodes.Count > 0)
                {
                    return selectedNodes[0];
                }
                return null;
            }
        }

        public void HighlightRuleLine(int line)
        {
            this.rulesTextBox.MoveToLine(line);
        }

        /// <summary>
        /// Does nothing when the list is empty.
        /// </summary>
        public void SelectFirstError()
        {
            if (this.errorsList.ItemsCount > 0)
            {
                this.errorsList.SelectItem(0);
            }
        }

        public override void Build(IDockablePanel container)
        {
            base.Build(container);

            Theme theme = this.themeProvider.Theme;

            // The title starts empty and is set for each ruleset in ShowRules.
            this.contentPanel = container.PrepareContentPanel(this, String.Empty, true);
            this.contentPanel.ElementPadding = new Padding(4, 4, 4, 0);

            this.rulesLocationLabel = this.texoFactory.CreateLabel();
            this.rulesLocationLabel.ElementPadding = new Padding(0, 4, 0, 4);

            this.rulesTextBox = this.texoFactory.CreateTextBox();
            this.rulesTextBox.IsFluid = true;
            this.rulesTextBox.Multiline = true;
            this.rulesTextBox.ReadOnly = true;
            this.rulesTextBox.BackgroundColor = Color.Azure.ToArgb();
            this.rulesTextBox.ScrollBars = true;
            this.rulesTextBox.SetFont(theme.FixedFontFamilyName, theme.FixedFontSizeLarge, theme.FixedFontBold);

            this.errorsList = this.texoFactory.CreateListBox();
            // The error list keeps a fixed height of 200, while the fluid text box takes the
            // remaining space.
            this.errorsList.IsFluid = false;
            this.errorsList.ShowGridLines = true;
            this.errorsList.Height = 200;
            this.errorsList.BackgroundColor = Color.MistyRose.ToArgb();
            this.errorsList.SetHeaderText("Ruleset Parsing Errors");
            // Activation and selection change both raise the same event.
            this.errorsList.WhenItemIsActivated(ErrorSelected);
            this.errorsList.WhenSelectionChanges(ErrorSelected);

            ITexoLayout layout = this.texoFactoryOfFactories.GetTexoLayout(this.contentPanel);
            layout.VerticalPanels(this.rulesLocationLabel, this.rulesTextBox, this.errorsList);
        }

        public void ShowRules(string rulesTitle, string rulesLocation, string rulesText, IList<ParsingEvent> errors)
        {
            this.ContainerPanel.SetContentPanelTitle(this, rulesTitle);

            this.rulesLocationLabel.Text = "Ruleset location: " + rulesLocation;

            IList<string> lines = StringEx.SplitIntoLines(rulesText);
            // Clearing first keeps old text from staying when a different ruleset is shown.
            this.rulesTextBox.Text = String.Empty;
            this.rulesTextBox.SuspendLayout();
            for (int i = 0; i < lines.Count; i++)
            {
                bool hasError = false;
                foreach (ParsingEvent parsingEvent in errors)
                {
                    if (parsingEvent.TextPosition.Line == i)
                    {
                        hasError = true;
                        break;
                    }
                }

                if (hasError)
                {
                    // The color is set before AppendLine so that it applies to the line appended
                    // next; ResetTextForeColor does the same for lines without errors.
                    this.rulesTextBox.SetTextForeColor(Color.Red.ToArgb());
                }
                else
                {
                    this.rulesTextBox.ResetTextForeColor();
                }

                this.rulesTextBox.AppendLine(lines[i]);
            }

            this.rulesTextBox.ResumeLayout();

            // Errors are listed in the order given and replace the previous list; no tooltip is
            // passed.
            this.errorsList.Clear();
            foreach (ParsingEvent parsingEvent in errors)
            {
                this.errorsList.AddItem(parsingEvent, null);
            }
        }
    }
}
