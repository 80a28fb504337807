// Stand-in for the missing Deska framework: the Texo widgets the views are built of.
using System;
using System.Collections.Generic;
using Brejc.Common.Events;

namespace Deska.Texo
{
    public interface ITexoGuiElement
    {
        bool IsFluid { get; set; }

        bool IsVisible { get; set; }

        bool IsEnabled { get; set; }

        DockMode DockMode { get; set; }

        int Height { get; set; }

        Padding ElementPadding { get; set; }

        Padding ElementMargin { get; set; }

        int BackgroundColor { get; set; }

        void SetFont(string familyName, float size, bool bold);

        void SuspendLayout();

        void ResumeLayout();
    }

    public interface ITexoPanel : ITexoGuiElement, IDisposable
    {
    }

    public interface ITexoTabbedPanel : ITexoGuiElement
    {
        ITexoPanel PrepareContentPanel(object tag, string title, bool closable);

        void WhenTabActivated(Action<object> action);

        void ActivateTabByTitle(string title);
    }

    public interface ITexoMenuStrip
    {
        bool IsEnabled { get; set; }
    }

    public interface ITexoStatusStrip
    {
        ITexoStatusStripLabel AddLabel(string id, bool spring);
    }

    public interface ITexoStatusStripLabel
    {
        string Text { get; set; }
    }

    public interface ITextBox : ITexoGuiElement
    {
        string Text { get; set; }

        bool ReadOnly { get; set; }

        bool Multiline { get; set; }

        bool ScrollBars { get; set; }

        void SetTextForeColor(int argb);

        void ResetTextForeColor();

        void AppendLine(string text);

        void AppendText(string text, int argb, string fontFamilyName, float fontSize, bool bold, bool italic);

        void MoveToLine(int line);
    }

    public interface IButton : ITexoGuiElement
    {
        string Title { get; set; }

        void SetAutoSize(bool autoShrink);

        void WhenClicked(Action<IButton> action);
    }

    public interface IButtonGroupPanel : ITexoGuiElement
    {
        void AddElement(ITexoGuiElement element);
    }

    public interface ILabel : ITexoGuiElement
    {
        string Text { get; set; }

        ContentAlignment TextAlign { get; set; }
    }

    public interface IToolbox : ITexoGuiElement
    {
        IToolboxButton AddButton(string iconName, string textKey);

        IToolboxButton AddButton(string iconName, string textKey, string tooltipKey);
    }

    public interface IToolboxButton
    {
        bool IsEnabled { get; set; }

        void WhenClicked(EventHandler handler);
    }

    public interface IListBox : ITexoGuiElement
    {
        int ItemsCount { get; }

        bool ShowHeader { get; set; }

        bool ShowGridLines { get; set; }

        void SetHeaderText(string text);

        void AddItem(object item, string toolTip);

        void InsertItem(object item, int index, string toolTip);

        void RemoveItem(int index);

        void Clear();

        void ClearSelection();

        void SelectItem(int index);

        IList<T> ListSelectedItems<T>();

        void ShowCheckBoxes(Func<object, bool> isCheckedFunc);

        void SetCheckBoxesImages(string uncheckedImageName, string checkedImageName);

        void WhenSelectionChanges(EventHandler handler);

        void WhenItemIsActivated(EventHandler handler);

        void WhenItemCheckBoxIsClicked(GenericEventHandler<int, bool> handler);

        void Commit();
    }

    public interface IGrid : ITexoGuiElement
    {
        void Initialize(Func<object, IEnumerable<string>> formattingFunc);

        void AddItem(object item, string toolTip);

        void Clear();

        IList<T> ListSelectedItems<T>();

        void WhenSelectedItemChanged(EventHandler handler);

        void WhenItemDoubleClicked(GenericEventHandler<int> handler);
    }

    public interface ITreeNode
    {
        object Tag { get; }
    }

    public interface ITreeView : ITexoGuiElement
    {
        ITreeNode SelectedNode { get; }

        object AddNode(string text, object tag, int iconIndex, int? color);

        object AddNode(object parentNode, string text, object tag, int iconIndex, int? color);

        void SetNodeImageList(string[] imageNames);

        void WhenNodeIsSelected(EventHandler handler);
    }

    public interface IHidablePanel : ITexoGuiElement
    {
        ILabel HideLabel { get; }

        ITexoPanel ContentPanel { get; }

        bool IsContentPanelVisible { get; set; }
    }

    public interface IWebBrowser : ITexoGuiElement
    {
        event EventHandler Navigated;

        string Html { get; set; }

        bool CanGoBack { get; }

        bool CanGoForward { get; }

        void NavigateTo(Uri location);

        void MoveBack();

        void MoveForward();
    }

    public class ChooseFilesDialogSettings
    {
        private readonly List<KeyValuePair<string, string[]>> filters = new List<KeyValuePair<string, string[]>>();

        public bool Multiselect { get; set; }

        public bool SupportMultiDottedExtensions { get; set; }

        public string Title { get; set; }

        public string FileName { get; set; }

        public string[] FileNames { get; set; }

        public IList<KeyValuePair<string, string[]>> Filters
        {
            get { return this.filters; }
        }

        public void ClearFilters()
        {
            this.filters.Clear();
        }

        public void AddFilterItem(string description, IEnumerable<string> extensions)
        {
            this.filters.Add(new KeyValuePair<string, string[]>(description, new List<string>(extensions).ToArray()));
        }
    }
}
