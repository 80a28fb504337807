/*
 * Shows the map's data layers in a list with visibility check boxes, plus a toolbox of remove and
 * zoom-to-bounds buttons, and raises events for selection, check box clicks and button clicks. A
 * hidable panel swaps the list for a "Map is empty" label whenever the list has no items, and each
 * method that changes the item count updates that visibility. List changes are wrapped in
 * SuspendLayout and ResumeLayout so the control redraws once per call. Build must run first,
 * because the list, the buttons and the panel are created there.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using Brejc.Common.Events;
using Brejc.Common.Resources;
using Deska.Mvp;
using Deska.Texo;
using Deska.Texo.WinForms;
using Deska.Theming;
using Karta;
using log4net;

namespace Maperitive.Gui.Views
{
    [SuppressMessage(
        "Microsoft.Design",
        "CA1063:ImplementIDisposableCorrectly")]
    public class MapSourcesView : DockableViewBase, IMapSourcesView
    {
        private readonly ITexoFactoryOfFactories texoFactoryOfFactories;
        private readonly ITextDictionary textDictionary;
        private readonly IThemeProvider themeProvider;
        private IToolboxButton buttonRemove;
        private IToolboxButton buttonZoom;
        private IListBox mapSourcesListBox;
        private IHidablePanel mainPanel;
        private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        public MapSourcesView(ITexoFactoryOfFactories texoFactoryOfFactories, ITextDictionary textDictionary, IThemeProvider themeProvider)
        {
            this.texoFactoryOfFactories = texoFactoryOfFactories;
            this.textDictionary = textDictionary;
            this.themeProvider = themeProvider;
        }
        #region IMapSourcesView Members

        public event EventHandler MapSourceSelected;

        public event GenericEventHandler<int, bool> MapSourceChecked;

        public event EventHandler MapSourceRemoveButtonClicked;

        public event EventHandler MapSourceZoomBoundsButtonClicked;

        /// <summary>
        /// Reads and writes the enabled state of the remove button created in Build.
        /// </summary>
        public bool RemoveButtonEnabled
        {
            get { return this.buttonRemove.IsEnabled; }
            set { this.buttonRemove.IsEnabled = value; }
        }

        public bool ZoomBoundsButtonEnabled
        {
            get { return this.buttonZoom.IsEnabled; }
            set { this.buttonZoom.IsEnabled = value; }
        }

        /// <summary>
        /// Inserts at layerIndex so the list order follows the indexes the caller passes; each item
        /// carries the shared map source tooltip text.
        /// </summary>
        public void AddMapSource(IMapDataLayer layer, int layerIndex)
        {
            this.mapSourcesListBox.SuspendLayout();
            String toolTip = this.textDictionary.GetText("Tooltip.MapSource");
            this.mapSourcesListBox.InsertItem(layer, layerIndex, toolTip);
            this.mainPanel.IsContentPanelVisible = this.mapSourcesListBox.ItemsCount > 0;
            this.mapSourcesListBox.ResumeLayout();
        }

        public override void Build(IDockablePanel container)
        {
            base.Build(container);
            ITexoFactory factory = this.texoFactoryOfFactories.GetFactory();
            Theme theme = this.themeProvider.Theme;

            WinFormsPanel contentPanel = (WinFormsPanel)container.PrepareContentPanel(this, "Map Sources", false);
            ITexoLayout layout = this.texoFactoryOfFactories.GetTexoLayout(contentPanel);

            this.mainPanel = factory.CreateHidablePanel();
            layout.Fill(this.mainPanel);
            this.mainPanel.HideLabel.Text = "Map is empty";
            this.mainPanel.HideLabel.BackgroundColor = SystemColors.ControlLightLight.ToArgb();
            // The toolbox and the list are laid out inside the hidable panel's content panel, so
            // both disappear together when the map is empty.
            ITexoLayout hidePanelLayout = this.texoFactoryOfFactories.GetTexoLayout(this.mainPanel.ContentPanel);
            IToolbox toolbox = factory.CreateToolbox();

            this.mapSourcesListBox = factory.CreateListBox();
            this.mapSourcesListBox.SetFont(theme.MainFontFamilyName, theme.MainFontSizeSmaller, false);
            this.mapSourcesListBox.ShowHeader = false;
            // Each check box shows the item's IsVisible value, drawn with the hidden and visible
            // icons set on the next line.
            this.mapSourcesListBox.ShowCheckBoxes(x => ((IMapDataLayer)x).IsVisible);
            this.mapSourcesListBox.SetCheckBoxesImages("Hidden.24.png", "Visible.24.png");
            this.mapSourcesListBox.WhenSelectionChanges(this.MapSourceSelected);
            this.mapSourcesListBox.WhenItemCheckBoxIsClicked(this.MapSourceChecked);
            this.mapSourcesListBox.Commit();
            if (log.IsDebugEnabled)
            {
                log.DebugFormat("Setting listbox font to {0}/{1}", theme.MainFontFamilyName, theme.MainFontSizeSmaller);
            }

            // The toolbox goes above the list.
            hidePanelLayout.VerticalPanels(toolbox, this.mapSourcesListBox);

            this.buttonRemove = toolbox.AddButton("Remove.24.png", "Icon.MapSource.Remove");
            this.buttonRemove.WhenClicked(this.MapSourceRemoveButtonClicked);

            this.buttonZoom = toolbox.AddButton("ZoomBounds.24.png", "Icon.MapSource.ZoomBounds");
            this.buttonZoom.WhenClicked(this.MapSourceZoomBoundsButtonClicked);
        }

        public void ClearSelection()
        {
            this.mapSourcesListBox.ClearSelection();
        }

        /// <summary>
        /// Removing the item and reinserting it at the same index makes the list show the layer's
        /// current state without changing its position.
        /// </summary>
        public void RefreshMapSource(IMapDataLayer layer, int layerIndex)
        {
            this.mapSourcesListBox.SuspendLayout();
            String toolTip = this.textDictionary.GetText("Tooltip.MapSource");
            this.mapSourcesListBox.RemoveItem(layerIndex);
            this.mapSourcesListBox.InsertItem(layer, layerIndex, toolTip);
            this.mapSourcesListBox.ResumeLayout();
        }

        public void RemoveMapSource(int layerIndex)
        {
            this.mapSourcesListBox.SuspendLayout();
            this.mapSourcesListBox.RemoveItem(layerIndex);
            this.mainPanel.IsContentPanelVisible = this.mapSourcesListBox.ItemsCount > 0;
            this.mapSourcesListBox.ResumeLayout();
        }

        /// <summary>
        /// Replaces all items with the layers in enumeration order; an empty sequence leaves the
        /// list empty and shows the empty-map label.
        /// </summary>
        public void ShowMapSources(IEnumerable<IMapDataLayer> layers)
        {
            this.mapSourcesListBox.SuspendLayout();
            this.mapSourcesListBox.Clear();
            String toolTip = this.textDictionary.GetText("Tooltip.MapSource");
            foreach (IMapDataLayer layer in layers)
            {
                this.mapSourcesListBox.AddItem(layer, toolTip);
            }

            this.mainPanel.IsContentPanelVisible = this.mapSourcesListBox.ItemsCount > 0;
            this.mapSourcesListBox.ResumeLayout();
        }

        public IList<IMapDataLayer> ListSelectedSources()
        {
            return this.mapSourcesListBox.ListSelectedItems<IMapDataLayer>();
        }
        #endregion
    }
}
