/*
 * Assistant panel contract with three areas. One is a command list with parameters and a help
 * button. Another is an embedded documentation browser with home, back and forward navigation. The
 * last is a Maperipy API tree with copy to clipboard. The view raises events for user actions, and
 * is driven back through the Fill, Enable, HideCommandParametersList and NavigateTo calls.
 */
using System;
using System.Collections.Generic;

using Brejc.Common;
using Brejc.Common.Commands;
using Brejc.Common.Events;
using Brejc.Common.Props;
using Deska.Mvp;
using Deska.Texo;
using Deska.Mvp.Views;

using Maperitive.Gui.Models;
using Maperitive.Gui.Services;

namespace Maperitive.Gui.Views
{
    public interface IAssistantView : IDockableView
    {
        event GenericEventHandler<ICommandInfo> CommandSelected;

        /// <summary>
        /// CommandDoubleClicked and ParameterDoubleClicked pass an int rather than the item itself,
        /// unlike CommandSelected.
        /// </summary>
        event GenericEventHandler<int> CommandDoubleClicked;

        event EventHandler CommandHelpButtonClicked;

        event EventHandler DocsHomeButtonClicked;

        event EventHandler DocsBackButtonClicked;

        event EventHandler DocsForwardButtonClicked;

        event GenericEventHandler<int> ParameterDoubleClicked;

		event EventHandler MaperipyCopyToClipboardClicked;

		event EventHandler MaperipyTabActivated;

		event GenericEventHandler<MaperipyTreeNode> MaperipyTreeNodeSelected;

        IWebBrowser WebBrowser { get; }

		MaperipyTreeNode SelectedMaperipyTreeNode { get; }

        void FillCommands(IEnumerable<ICommandInfo> commands);

        void FillCommandParameters(IEnumerable<ICommandArgumentInfo> args);

        void HideCommandParametersList(string message);

        void EnableCommandHelpButton(bool enable);

        void EnableDocsBackButton(bool enable);

        void EnableDocsForwardButton(bool enable);

		void EnableMaperipyCopyToClipboardButton(bool enable);

        void NavigateTo(Uri location);

		void FillMaperipyTree(MaperipyTreeNode rootNode);
    }
}
