/*
 * Drives a dockable window with three areas: an alphabetical command list with a parameter pane, a
 * documentation browser, and a class tree that is built on first use. The constructor subscribes
 * to the view's events. AfterBuild then fills the command list, disables the copy button and shows
 * a placeholder in the parameter pane; outside Mono it also opens the docs home page and tracks
 * browser navigation. Selecting a command stores it and its sorted arguments, and the later
 * double-click and help handlers index into that state. Double-clicks only edit the commander
 * view's text.
 */
using System;
using System.Collections.Generic;
using Brejc.Common.Commands;
using Brejc.Common.Events;
using Brejc.Common.FileSystem;
using Deska.Infrastructure;
using Deska.Mvp;
using Maperitive.Gui.Models;
using Maperitive.Gui.Views;
using Maperitive.Services;

namespace Maperitive.Gui.Presenters
{
    public class AssistantPresenter : DockablePresenterBase<IAssistantView>
    {
        public const string LayoutSettingsPrefix = "gui.layout.assistant.";
        /// <summary>
        /// Resolves to "gui.layout.assistant.visible".
        /// </summary>
        public const string SettingVisible = LayoutSettingsPrefix + "visible";
        private readonly IApplicationInfo applicationInfo;
        private readonly IClipboard clipboard;
        private readonly ICommanderView commanderView;
        private readonly ICommandParser commandParser;
        private readonly IDocumentationBrowsing documentationBrowsing;
        /// <summary>
        /// The selected command's visible arguments, in the order they are shown.
        /// OnParameterDoubleClicked uses the view's row index on this list, so the two orders must
        /// match.
        /// </summary>
        private List<ICommandArgumentInfo> argsToShow;
        /// <summary>
        /// Sorted by first alias and handed to the view in that order, so a double-clicked row
        /// index maps straight into this list.
        /// </summary>
        private List<ICommandInfo> commands;
        /// <summary>
        /// Set once the class tree has been filled, so later activations of its tab skip the
        /// rebuild.
        /// </summary>
        private bool maperipyTreeBuilt;
        private MaperipyTreeNode maperipyTreeRootNode;
        /// <summary>
        /// Stays null until a command is selected; OnCommandHelpButtonClicked dereferences it.
        /// </summary>
        private ICommandInfo selectedCommand;

        public AssistantPresenter(
            IAssistantView view,
            IApplicationInfo applicationInfo,
            ICommandParser commandParser,
            ICommanderView commanderView,
            IClipboard clipboard,
            IDocumentationBrowsing documentationBrowsing)
            : base(view, LayoutSettingsPrefix, "Assistant", true)
        {
            this.applicationInfo = applicationInfo;
            this.commandParser = commandParser;
            this.commanderView = commanderView;
            this.clipboard = clipboard;
            this.documentationBrowsing = documentationBrowsing;

            // Only view events are wired here. The browser's Navigated handler is attached in
            // AfterBuild, and only when not running on Mono.
            base.View.CommandSelected += OnCommandSelected;
            base.View.CommandDoubleClicked += OnCommandDoubleClicked;
            base.View.CommandHelpButtonClicked += OnCommandHelpButtonClicked;
            base.View.DocsHomeButtonClicked += OnDocsHomeButtonClicked;
            base.View.DocsBackButtonClicked += OnDocsBackButtonClicked;
            base.View.DocsForwardButtonClicked += OnDocsForwardButtonClicked;
            base.View.ParameterDoubleClicked += OnParameterDoubleClicked;
            base.View.MaperipyCopyToClipboardClicked += OnMaperipyCopyToClipboardClicked;
            base.View.MaperipyTabActivated += OnMaperipyTabActivated;
            base.View.MaperipyTreeNodeSelected += OnMaperipyTreeNodeSelected;
        }

        /// <summary>
        /// Opens the window at 995x500, 10 px right of the primary screen's left edge and 10 px
        /// below the menu and caption heights. For example, with a menu of 20 and a caption of 23,
        /// y is 53.
        /// </summary>
        protected override void FillDefaultWindowLayout(out int? x, out int? y, out int? width, out int? height)
        {
            width = 995;
            height = 500;
            x = System.Windows.Forms.Screen.PrimaryScreen.Bounds.Left + 10;
            y = System.Windows.Forms.SystemInformation.MenuHeight + System.Windows.Forms.SystemInformation.CaptionHeight + 10;
        }

        protected override void AfterBuild()
        {
            base.AfterBuild();

            // On Mono the browser events and the initial docs page are both skipped.
            if (!applicationInfo.IsMono)
            {
                base.View.WebBrowser.Navigated += OnWebBrowserNavigated;
            }

            this.BuildCommandsList();
            base.View.EnableMaperipyCopyToClipboardButton(false);
            base.View.HideCommandParametersList("No command has been selected.");
            if (!applicationInfo.IsMono)
            {
                documentationBrowsing.OpenDocPage("default.html", false);
            }
        }

        /// <summary>
        /// Wraps each parsed command type in a CommandInfo. The sort reads Aliases[0], so every
        /// command must have at least one alias.
        /// </summary>
        private void BuildCommandsList()
        {
            // Add commands.
            this.commands = new List<ICommandInfo>();
            foreach (Type commandType in commandParser.CommandTypes)
            {
                var commandInfo = new CommandInfo(commandType);
                this.commands.Add(commandInfo);
            }

            // Sort commands.
            this.commands.Sort((a, b) => string.Compare(a.Aliases[0], b.Aliases[0], StringComparison.OrdinalIgnoreCase));

            base.View.FillCommands(this.commands);
        }

        private void OnCommandSelected(object sender, EventArgs<ICommandInfo> e)
        {
            ICommandInfo commandInfo = e.Value;
            this.selectedCommand = commandInfo;
            // Copied into a new list so that sorting it leaves the command's own collection
            // untouched.
            this.argsToShow = new List<ICommandArgumentInfo>(commandInfo.VisibleArguments);
            if (this.argsToShow.Count == 0)
            {
                this.View.HideCommandParametersList("The command has no parameters.");
            }
            else
            {
                // Default arguments come first; the result is negated because false sorts before
                // true. Required arguments come before optional ones, and names break ties without
                // regard to case. Example: default "file", required "zoom" and optional "area"
                // give file, zoom, area.
                this.argsToShow.Sort((a, b) =>
                {
                    int compareValue = a.IsDefault.CompareTo(b.IsDefault);
                    if (compareValue != 0)
                    {
                        return -compareValue;
                    }

                    // At this point either no argument is default, or both are the default.
                    compareValue = a.IsOptional.CompareTo(b.IsOptional);
                    if (compareValue != 0)
                    {
                        return compareValue;
                    }

                    return string.Compare(a.ArgumentName, b.ArgumentName, StringComparison.OrdinalIgnoreCase);
                });
                this.View.FillCommandParameters(this.argsToShow);
            }

            // OnCommandHelpButtonClicked builds a page path from HelpLink, so the button is
            // enabled only when a link exists.
            this.View.EnableCommandHelpButton(commandInfo.HelpLink != null);
        }

        private void OnCommandHelpButtonClicked(object sender, EventArgs e)
        {
            // Builds the page path with the invariant culture. For example, a HelpLink of
            // "load-source" opens "Commands/load-source.html".
            documentationBrowsing.OpenDocPage(
                string.Format(System.Globalization.CultureInfo.InvariantCulture, "Commands/{0}.html", this.selectedCommand.HelpLink),
                    false);
        }

        private void OnCommandDoubleClicked(object sender, EventArgs<int> e)
        {
            // Replaces the whole command text with the command's first alias.
            this.commanderView.SetCommandText(this.commands[e.Value].Aliases[0]);
        }

        private void OnParameterDoubleClicked(object sender, EventArgs<int> e)
        {
            ICommandArgumentInfo argInfo = this.argsToShow[e.Value];
            // Anonymous arguments have no name to type, so nothing is inserted for them. For a
            // named argument, " name=" is appended: the text "load-source" and the argument "file"
            // give "load-source file=".
            if (!argInfo.IsAnonymous)
            {
                this.commanderView.SetCommandText(
                    string.Format(
                        System.Globalization.CultureInfo.InvariantCulture,
                        "{0} {1}=",
                        this.commanderView.CommandText,
                        argInfo.ArgumentName));
            }
        }

        private void OnMaperipyTabActivated(object sender, EventArgs e)
        {
            // Builds the tree lazily, on the first activation of its tab.
            if (this.maperipyTreeBuilt)
            {
                return;
            }
            this.BuildMaperipyTree();
        }

        private void BuildMaperipyTree()
        {
            var generator = new MaperipyClassHierarchyGenerator();
            maperipyTreeRootNode = generator.BuildMaperipyTree();

            this.View.FillMaperipyTree(this.maperipyTreeRootNode);
            // The flag is set only after the view has been filled.
            this.maperipyTreeBuilt = true;
        }

        private void OnMaperipyCopyToClipboardClicked(object sender, EventArgs e)
        {
            // The copy button stays disabled until OnMaperipyTreeNodeSelected enables it, so a
            // node is expected to be selected here.
            MaperipyTreeNode selectedNode = this.View.SelectedMaperipyTreeNode;
            this.clipboard.SetText(selectedNode.TemplateText);
        }

        private void OnMaperipyTreeNodeSelected(object sender, EventArgs<MaperipyTreeNode> e)
        {
            this.View.EnableMaperipyCopyToClipboardButton(true);
        }

        private void OnDocsHomeButtonClicked(object sender, EventArgs e)
        {
            documentationBrowsing.OpenDocPage("default.html", false);
        }

        private void OnDocsBackButtonClicked(object sender, EventArgs e)
        {
            this.View.WebBrowser.MoveBack();
        }

        private void OnDocsForwardButtonClicked(object sender, EventArgs e)
        {
            this.View.WebBrowser.MoveForward();
        }

        private void OnWebBrowserNavigated(object sender, EventArgs e)
        {
            this.UpdateBrowserButtonsStatuses();
        }

        /// <summary>
        /// Back and forward reflect the browser's own history after each navigation.
        /// </summary>
        private void UpdateBrowserButtonsStatuses()
        {
            this.View.EnableDocsBackButton(base.View.WebBrowser.CanGoBack);
            this.View.EnableDocsForwardButton(base.View.WebBrowser.CanGoForward);
        }
    }
}
