/*
 * Builds the Assistant dock panel as a set of tabs: a documentation browser, a command list with a
 * parameter grid, and a tree of Maperipy API members. Build creates the tabs with tags 0, 1 and 2
 * and skips the documentation tab on Mono. The Fill methods then load data supplied by the caller,
 * and user actions come back out as the view's events. Button and grid handlers are wired from the
 * event delegates as they stand when Build runs. The parameter grid's row formatter is installed
 * only by FillCommands, which FillCommandParameters then relies on.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Brejc.Common.Commands;
using Brejc.Common.Events;
using Brejc.Common.FileSystem;
using Deska.Mvp;
using Deska.Texo;
using Deska.Theming;
using Maperitive.Gui.Models;
using Maperitive.Gui.Presenters;
using Brejc.Common;
using Maperitive.Gui.Services;
using Maperitive.Processing;
using Brejc.Common.Tasks;
using Maperitive.Processing.Tasks;
using Deska.Infrastructure;

namespace Maperitive.Gui.Views
{
	[SuppressMessage("Microsoft.Design", "CA1063:ImplementIDisposableCorrectly")]
	public class AssistantView : DockableViewBase, IAssistantView
	{
		private const string PanelDocumentation = "Documentation";
		private const string PanelCommands = "Commands";
		private const string PanelMaperipy = "Maperipy";

		private readonly IApplicationInfo applicationInfo;
		private readonly ITexoFactoryOfFactories texoFactoryOfFactories;
		private readonly ITexoFactory texoFactory;
		[SuppressMessage("Microsoft.Performance", "CA1823:AvoidUnusedPrivateFields")]
		private readonly ITexoAutoFactory texoAutoFactory;
		private readonly IThemeProvider themeProvider;
		private IWebBrowser webBrowser;
		private ITexoTabbedPanel tabbedPanel;
		private IGrid commandsGrid;
		private IGrid commandParamsGrid;
		private ITreeView maperipyTree;
		private IToolboxButton buttonCommandHelp;
		private IToolboxButton buttonCopyToClipboard;
		private ILabel commandParamsHiddenLabel;
		private IToolboxButton buttonDocsHome;
		private IToolboxButton buttonDocsBack;
		private IToolboxButton buttonDocsForward;

		public AssistantView(IApplicationInfo applicationInfo, ITexoFactoryOfFactories texoFactoryOfFactories, ITexoFactory texoFactory, ITexoAutoFactory texoAutoFactory, IThemeProvider themeProvider)
		{
			this.applicationInfo = applicationInfo;
			this.texoFactoryOfFactories = texoFactoryOfFactories;
			this.texoFactory = texoFactory;
			this.texoAutoFactory = texoAutoFactory;
			this.themeProvider = themeProvider;
		}

		#region IAssistantView Members

		public event GenericEventHandler<ICommandInfo> CommandSelected;
		public event GenericEventHandler<int> CommandDoubleClicked;
		public event EventHandler CommandHelpButtonClicked;
		public event EventHandler DocsHomeButtonClicked;
		public event EventHandler DocsBackButtonClicked;
		public event EventHandler DocsForwardButtonClicked;
		public event GenericEventHandler<int> ParameterDoubleClicked;
		public event EventHandler MaperipyCopyToClipboardClicked;
		public event EventHandler MaperipyTabActivated;
		public event GenericEventHandler<MaperipyTreeNode> MaperipyTreeNodeSelected;

		public IWebBrowser WebBrowser
		{
			get { return webBrowser; }
		}

		public MaperipyTreeNode SelectedMaperipyTreeNode
		{
			// Tag holds the MaperipyTreeNode that the fill methods passed to AddNode, so the cast
			// recovers the model object. Reading SelectedNode relies on a node being selected in
			// the tree.
			get { return (MaperipyTreeNode)maperipyTree.SelectedNode.Tag; }
		}

		public void EnableCommandHelpButton(bool enable)
		{
			buttonCommandHelp.IsEnabled = enable;
		}

		public void EnableDocsBackButton(bool enable)
		{
			buttonDocsBack.IsEnabled = enable;
		}

		public void EnableDocsForwardButton(bool enable)
		{
			buttonDocsForward.IsEnabled = enable;
		}

		public void EnableMaperipyCopyToClipboardButton(bool enable)
		{
			buttonCopyToClipboard.IsEnabled = enable;
		}

		/// <summary>
		/// The commands grid gets its column formatter before any rows are added, and layout is
		/// suspended around the loop so the rows go in as one batch. The parameter grid's formatter
		/// is set here as well, since FillCommandParameters only clears and adds rows.
		/// </summary>
		public void FillCommands(IEnumerable<ICommandInfo> commands)
		{
			commandsGrid.SuspendLayout();
			commandsGrid.Initialize(x => CommandGridFormattingFunc((ICommandInfo)x));
			foreach (ICommandInfo commandInfo in commands)
			{
				commandsGrid.AddItem(commandInfo, string.Empty);
			}

			commandsGrid.ResumeLayout();

			commandParamsGrid.Initialize(x => ParameterGridFormattingFunc((ICommandArgumentInfo)x));
		}

        /// <summary>
        /// Replaces all parameter rows and swaps the placeholder label out for the grid.
        /// HideCommandParametersList does the reverse swap and puts its message in the label.
        /// </summary>
        public void FillCommandParameters(IEnumerable<ICommandArgumentInfo> args)
		{
			commandParamsGrid.Clear();
			foreach (ICommandArgumentInfo arg in args)
			{
				commandParamsGrid.AddItem(arg, string.Empty);
			}

			commandParamsGrid.IsVisible = true;
			commandParamsHiddenLabel.IsVisible = false;
		}

		/// <summary>
		/// The root node itself is not shown: each of its children becomes a top-level tree node,
		/// and deeper levels are added by FillMaperipyTreeBranch. Static members pass 0x710000 as
		/// the optional last AddNode argument, and all others pass null.
		/// </summary>
		public void FillMaperipyTree(MaperipyTreeNode rootNode)
		{
			maperipyTree.SuspendLayout();
			foreach (MaperipyTreeNode child in rootNode.Children)
			{
				int iconIndex = GetIconIndexForNode(child);
				object mainNode = maperipyTree.AddNode(child.Name, child, iconIndex, child.IsStatic ? 0x710000 : (int?)null);
				if (child.Children.Count > 0)
				{
					FillMaperipyTreeBranch(child, mainNode);
				}
			}

			maperipyTree.ResumeLayout();
		}

		public void HideCommandParametersList(string message)
		{
			commandParamsHiddenLabel.IsVisible = true;
			commandParamsHiddenLabel.Text = message;
			commandParamsGrid.IsVisible = false;
		}

		/// <summary>
		/// Also brings the Documentation tab to the front, so the loaded page is visible.
		/// </summary>
		public void NavigateTo(Uri location)
		{
            webBrowser.NavigateTo(location);
			tabbedPanel.ActivateTabByTitle(PanelDocumentation);
		}

		#endregion

		#region DockableViewBase Members

		/// <summary>
		/// The tab indexes 0, 1 and 2 passed to PrepareContentPanel are the tags that later reach
		/// OnTabActivated. On Mono the documentation tab is not built, which leaves webBrowser and
		/// the three docs buttons unassigned.
		/// </summary>
		public override void Build(IDockablePanel container)
		{
			base.Build(container);
			ITexoPanel docPanel = container.PrepareContentPanel(this, "Assistant");
			container.SetContentPanelIcon("MaperitiveDocs.16.png");
			ITexoLayout docLayout = texoFactoryOfFactories.GetTexoLayout(docPanel);
			tabbedPanel = texoFactory.CreateTabbedPanel();
			tabbedPanel.WhenTabActivated(OnTabActivated);
			docLayout.VerticalPanels(tabbedPanel);
			if (!applicationInfo.IsMono)
			{
				BuildDocsPanel();
			}

			BuildCommandsPanel();
			BuildMaperipyPanel();
		}

		#endregion

        /// <summary>
        /// Only the Maperipy tab, tagged 2 in BuildMaperipyPanel, raises an event. The tag arrives
        /// as a boxed int, so Equals compares values rather than references.
        /// </summary>
        private void OnTabActivated(object tabTag)
		{
			if (tabTag.Equals(2))
			{
				if (MaperipyTabActivated != null)
				{
					MaperipyTabActivated(this, EventArgs.Empty);
				}
			}
		}

		private void BuildDocsPanel()
		{
			ITexoPanel panel = tabbedPanel.PrepareContentPanel(0, PanelDocumentation, false);
			ITexoLayout layout = texoFactoryOfFactories.GetTexoLayout(panel);
			IToolbox toolbox = this.texoFactory.CreateToolbox();
			buttonDocsHome = toolbox.AddButton("DocsHome.16.png", "Icon.Assistant.Docs.Home.Title", "Icon.Assistant.Docs.Home.Tooltip");
			// Passing the event reads its delegate list at this moment, so presenters must
			// subscribe before Build runs; handlers added later do not reach this button. The same
			// holds for every WhenClicked and WhenItemDoubleClicked call in the Build methods.
			buttonDocsHome.WhenClicked(DocsHomeButtonClicked);
			buttonDocsBack = toolbox.AddButton("DocsBack.16.png", "Icon.Assistant.Docs.Back.Title", "Icon.Assistant.Docs.Back.Tooltip");
			buttonDocsBack.WhenClicked(DocsBackButtonClicked);
			buttonDocsForward = toolbox.AddButton("DocsForward.16.png", "Icon.Assistant.Docs.Forward.Title", "Icon.Assistant.Docs.Forward.Tooltip");
			buttonDocsForward.WhenClicked(DocsForwardButtonClicked);
			this.webBrowser = texoFactory.CreateWebBrowser();
			layout.VerticalPanels(toolbox, webBrowser);
		}

		private void BuildCommandsPanel()
		{
			Theme theme = themeProvider.Theme;

			ITexoPanel panel = this.tabbedPanel.PrepareContentPanel(1, PanelCommands, false);
			ITexoLayout layout = texoFactoryOfFactories.GetTexoLayout(panel);
			IToolbox toolbox = this.texoFactory.CreateToolbox();
			this.buttonCommandHelp = toolbox.AddButton("Help.16.png", "Icon.Assistant.Commands.OnlineHelp");
			this.buttonCommandHelp.WhenClicked(this.CommandHelpButtonClicked);
			commandsGrid = this.texoFactory.CreateGrid();
			commandsGrid.IsFluid = true;
			commandsGrid.SetFont(theme.MainFontFamilyName, theme.MainFontSizeSmaller, false);
			commandsGrid.WhenSelectedItemChanged(this.OnCommandSelectionChanged);
			commandsGrid.WhenItemDoubleClicked(this.CommandDoubleClicked);
			commandParamsGrid = this.texoFactory.CreateGrid();
			commandParamsGrid.IsFluid = true;
			commandParamsGrid.DockMode = DockMode.Bottom;
			// The parameter grid is docked at the bottom with a fixed height of 40, under the
			// fluid commands grid.
			commandParamsGrid.Height = 40;
			commandParamsGrid.SetFont(theme.MainFontFamilyName, theme.MainFontSizeSmaller, false);
			commandParamsGrid.WhenItemDoubleClicked(this.ParameterDoubleClicked);
			commandParamsHiddenLabel = this.texoFactory.CreateLabel();
			commandParamsHiddenLabel.DockMode = DockMode.Bottom;
			// The label height follows the font: a small font size of 8 gives a height of 24.
			commandParamsHiddenLabel.Height = theme.MainFontSizeSmaller * 3;
			commandParamsHiddenLabel.TextAlign = ContentAlignment.MiddleCenter;
			commandParamsHiddenLabel.SetFont(theme.MainFontFamilyName, theme.MainFontSizeSmaller, false);
			commandParamsHiddenLabel.Text = "Select any command to view parameters description";
			layout.VerticalPanels(toolbox, commandsGrid, commandParamsGrid, commandParamsHiddenLabel);
		}

		[SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
		private void BuildMaperipyPanel()
		{
			Theme theme = themeProvider.Theme;
			ITexoPanel panel = this.tabbedPanel.PrepareContentPanel(2, PanelMaperipy, false);
			IToolbox toolbox = this.texoFactory.CreateToolbox();
			buttonCopyToClipboard = toolbox.AddButton("Copy.16.png", "Icon.Assistant.Maperipy.Copy");
			buttonCopyToClipboard.WhenClicked(this.MaperipyCopyToClipboardClicked);
			texoFactoryOfFactories.GetTexoLayout(panel);
			maperipyTree = texoFactory.CreateTreeView();
			maperipyTree.IsFluid = true;
			maperipyTree.SetFont(theme.MainFontFamilyName, theme.MainFontSize, false);
			// The image order must match the indexes returned by GetIconIndexForNode: 0 namespace,
			// 1 class, 2 interface, 3 enum, 4 enum item, 5 method, 6 property, 7 read-only
			// property, 8 constant.
			maperipyTree.SetNodeImageList(new[] { "CodeNamespace.bmp", "CodeClass.bmp", "CodeInterface.bmp", "CodeEnum.bmp", "CodeEnumItem.bmp", "CodeMethod.bmp", "CodeProperty.bmp", "CodePropertyReadOnly.bmp", "CodeConstant.bmp" });
			maperipyTree.WhenNodeIsSelected(OnMaperipyTreeNodeSelected);
			ITexoLayout l = texoFactoryOfFactories.GetTexoLayout(panel);
			l.VerticalPanels(toolbox, maperipyTree);
		}

		[SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
		private static int GetIconIndexForNode(MaperipyTreeNode node)
		{
			switch (node.NodeType)
			{
				case MaperipyTreeNodeType.Root:
					return 0;
				case MaperipyTreeNodeType.Namespace:
					return 0;
				case MaperipyTreeNodeType.Class:
					return 1;
				case MaperipyTreeNodeType.Interface:
					return 2;
				case MaperipyTreeNodeType.Enum:
					return 3;
				case MaperipyTreeNodeType.EnumItem:
					return 4;
				case MaperipyTreeNodeType.Constructor:
					return 5;
				case MaperipyTreeNodeType.Property:
					return 6;
				case MaperipyTreeNodeType.PropertyReadOnly:
					return 7;
				case MaperipyTreeNodeType.Method:
					return 5;
				case MaperipyTreeNodeType.Constant:
					return 8;
			}

			throw new NotImplementedException();
		}

		/// <summary>
		/// Only the first selected command is reported, and nothing is raised when the selection
		/// becomes empty.
		/// </summary>
		private void OnCommandSelectionChanged(object sender, EventArgs e)
		{
			IList<ICommandInfo> selectedItems = commandsGrid.ListSelectedItems<ICommandInfo>();
			if (selectedItems.Count > 0 && CommandSelected != null)
			{
				ICommandInfo selectedCommand = selectedItems[0];
				CommandSelected(this, new EventArgs<ICommandInfo>(selectedCommand));
			}
		}

		private void OnMaperipyTreeNodeSelected(object sender, EventArgs e)
		{
			if (MaperipyTreeNodeSelected != null)
			{
				MaperipyTreeNodeSelected(this, new EventArgs<MaperipyTreeNode>(SelectedMaperipyTreeNode));
			}
		}

		/// <summary>
		/// Produces the two grid columns: the command's first alias as its name, then its
		/// description. Each command therefore needs at least one alias.
		/// </summary>
		private static IEnumerable<string> CommandGridFormattingFunc(ICommandInfo commandInfo)
		{
			List<string> values = new List<string>();
			values.Add(commandInfo.Aliases[0]);
			values.Add(commandInfo.Description);
			return values;
		}

		/// <summary>
		/// Optional takes precedence over anonymous. An argument named width that is both is shown
		/// as [width], an anonymous required one as &lt;width&gt;, and any other by its bare name.
		/// </summary>
		private static IEnumerable<string> ParameterGridFormattingFunc(ICommandArgumentInfo argument)
		{
			List<string> values = new List<string>();
			if (argument.IsOptional)
			{
				values.Add("[" + argument.ArgumentName + "]");
			}
			else if (argument.IsAnonymous)
			{
				values.Add("<" + argument.ArgumentName + ">");
			}
			else
			{
				values.Add(argument.ArgumentName);
			}

			values.Add(argument.Description);
			return values;
		}

		[SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
		private void FillMaperipyTreeBranch(MaperipyTreeNode node, object treeNode)
		{
			foreach (MaperipyTreeNode child in node.Children)
			{
				int iconIndex = GetIconIndexForNode(child);
				object mainNode = maperipyTree.AddNode(treeNode, child.Name, child, iconIndex, child.IsStatic ? 0x710000 : (int?)null);
				if (child.Children.Count > 0)
				{
					FillMaperipyTreeBranch(child, mainNode);
				}
			}
		}
	}
}
