// Stand-in for the missing Deska framework: the Texo lists, grids, trees and toolboxes over WinForms controls.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Brejc.Common.Events;
using Brejc.Common.Resources;

namespace Deska.Texo.WinForms
{
    public class WinFormsToolbox : WinFormsTexoGuiElementBase, IToolbox
    {
        private readonly ITextDictionary textDictionary;

        public WinFormsToolbox(ITextDictionary textDictionary)
            : base(new ToolStrip { GripStyle = ToolStripGripStyle.Hidden })
        {
            this.textDictionary = textDictionary;
        }

        public IToolboxButton AddButton(string iconName, string textKey)
        {
            return this.AddButton(iconName, textKey, textKey);
        }

        public IToolboxButton AddButton(string iconName, string textKey, string tooltipKey)
        {
            ToolStripButton button = new ToolStripButton(this.GetText(textKey, iconName));
            button.ToolTipText = this.GetText(tooltipKey, iconName);
            button.Image = WinFormsIcons.Load(iconName);
            button.DisplayStyle = button.Image != null ? ToolStripItemDisplayStyle.Image : ToolStripItemDisplayStyle.Text;
            if (button.Image == null)
            {
                // with the icon missing the button shows the icon's name, so that the narrow toolbox keeps it in sight
                button.Text = iconName.Split('.')[0];
            }

            ((ToolStrip)this.Control).Items.Add(button);
            return new WinFormsToolboxButton(button);
        }

        // A text missing from the dictionary is named after the icon ("Help.16.png" gives "Help").
        private string GetText(string key, string iconName)
        {
            string text = this.textDictionary != null ? this.textDictionary.GetText(key) : null;
            return string.IsNullOrEmpty(text) || text == key ? iconName.Split('.')[0] : text;
        }
    }

    public class WinFormsToolboxButton : IToolboxButton
    {
        private readonly ToolStripButton button;

        public WinFormsToolboxButton(ToolStripButton button)
        {
            this.button = button;
        }

        public bool IsEnabled
        {
            get { return this.button.Enabled; }
            set { this.button.Enabled = value; }
        }

        public void WhenClicked(EventHandler handler)
        {
            this.button.Click += (sender, e) =>
            {
                if (handler != null)
                {
                    handler(sender, e);
                }
            };
        }
    }

    // A list of objects shown by their ToString(), optionally with check images.
    public class WinFormsListBox : WinFormsTexoGuiElementBase, IListBox
    {
        private Func<object, bool> isCheckedFunc;
        private bool showHeader = true;

        public WinFormsListBox()
            : base(new ListView { View = View.Details, FullRowSelect = true, HideSelection = false, HeaderStyle = ColumnHeaderStyle.Nonclickable })
        {
            this.ListView.Columns.Add(string.Empty, -2);
            this.ListView.Resize += (sender, e) => this.ListView.Columns[0].Width = Math.Max(this.ListView.ClientSize.Width - 4, 20);
        }

        public int ItemsCount
        {
            get { return this.ListView.Items.Count; }
        }

        public bool ShowHeader
        {
            get { return this.showHeader; }
            set
            {
                this.showHeader = value;
                this.ListView.HeaderStyle = value ? ColumnHeaderStyle.Nonclickable : ColumnHeaderStyle.None;
            }
        }

        public bool ShowGridLines
        {
            get { return this.ListView.GridLines; }
            set { this.ListView.GridLines = value; }
        }

        private ListView ListView
        {
            get { return (ListView)this.Control; }
        }

        public void SetHeaderText(string text)
        {
            this.ListView.Columns[0].Text = text;
        }

        public void AddItem(object item, string toolTip)
        {
            this.InsertItem(item, this.ListView.Items.Count, toolTip);
        }

        public void InsertItem(object item, int index, string toolTip)
        {
            ListViewItem listItem = new ListViewItem(Convert.ToString(item));
            listItem.Tag = item;
            listItem.ToolTipText = toolTip;
            if (this.isCheckedFunc != null)
            {
                listItem.ImageIndex = this.isCheckedFunc(item) ? 1 : 0;
            }

            this.ListView.Items.Insert(Math.Min(index, this.ListView.Items.Count), listItem);
        }

        public void RemoveItem(int index)
        {
            this.ListView.Items.RemoveAt(index);
        }

        public void Clear()
        {
            this.ListView.Items.Clear();
        }

        public void ClearSelection()
        {
            this.ListView.SelectedItems.Clear();
        }

        public void SelectItem(int index)
        {
            this.ListView.Items[index].Selected = true;
        }

        public IList<T> ListSelectedItems<T>()
        {
            return this.ListView.SelectedItems.Cast<ListViewItem>().Select(x => (T)x.Tag).ToList();
        }

        public void ShowCheckBoxes(Func<object, bool> isCheckedFunc)
        {
            this.isCheckedFunc = isCheckedFunc;
            this.ListView.ShowItemToolTips = true;
        }

        public void SetCheckBoxesImages(string uncheckedImageName, string checkedImageName)
        {
            ImageList images = new ImageList();
            images.ImageSize = new Size(16, 16);
            images.Images.Add(WinFormsIcons.Load(uncheckedImageName) ?? WinFormsIcons.CreateMark(false));
            images.Images.Add(WinFormsIcons.Load(checkedImageName) ?? WinFormsIcons.CreateMark(true));
            this.ListView.SmallImageList = images;
        }

        public void WhenSelectionChanges(EventHandler handler)
        {
            this.ListView.SelectedIndexChanged += (sender, e) => Raise(handler, sender, e);
        }

        public void WhenItemIsActivated(EventHandler handler)
        {
            this.ListView.ItemActivate += (sender, e) => Raise(handler, sender, e);
        }

        // A click on an item's check image toggles it.
        public void WhenItemCheckBoxIsClicked(GenericEventHandler<int, bool> handler)
        {
            this.ListView.MouseClick += (sender, e) =>
            {
                ListViewHitTestInfo hit = this.ListView.HitTest(e.Location);
                if (hit.Item != null && hit.Location == ListViewHitTestLocations.Image && handler != null)
                {
                    bool isChecked = hit.Item.ImageIndex != 1;
                    hit.Item.ImageIndex = isChecked ? 1 : 0;
                    handler(this, new EventArgs<int, bool>(hit.Item.Index, isChecked));
                }
            };
        }

        public void Commit()
        {
        }

        private static void Raise(EventHandler handler, object sender, EventArgs e)
        {
            if (handler != null)
            {
                handler(sender, e);
            }
        }
    }

    // A list of objects with several columns, each row given by the formatting function.
    public class WinFormsGrid : WinFormsTexoGuiElementBase, IGrid
    {
        private Func<object, IEnumerable<string>> formattingFunc;

        public WinFormsGrid()
            : base(new ListView { View = View.Details, FullRowSelect = true, HideSelection = false, MultiSelect = false })
        {
            this.ListView.Resize += (sender, e) => this.FitLastColumn();
        }

        private ListView ListView
        {
            get { return (ListView)this.Control; }
        }

        public void Initialize(Func<object, IEnumerable<string>> formattingFunc)
        {
            this.formattingFunc = formattingFunc;
            this.ListView.Items.Clear();
            this.ListView.Columns.Clear();
        }

        public void AddItem(object item, string toolTip)
        {
            string[] cells = this.formattingFunc(item).ToArray();
            while (this.ListView.Columns.Count < cells.Length)
            {
                this.ListView.Columns.Add(string.Empty, 150);
                this.FitLastColumn();
            }

            ListViewItem listItem = new ListViewItem(cells);
            listItem.Tag = item;
            listItem.ToolTipText = toolTip;
            this.ListView.Items.Add(listItem);
        }

        public void Clear()
        {
            this.ListView.Items.Clear();
        }

        public IList<T> ListSelectedItems<T>()
        {
            return this.ListView.SelectedItems.Cast<ListViewItem>().Select(x => (T)x.Tag).ToList();
        }

        public void WhenSelectedItemChanged(EventHandler handler)
        {
            this.ListView.SelectedIndexChanged += (sender, e) =>
            {
                if (handler != null)
                {
                    handler(sender, e);
                }
            };
        }

        public void WhenItemDoubleClicked(GenericEventHandler<int> handler)
        {
            this.ListView.MouseDoubleClick += (sender, e) =>
            {
                ListViewItem item = this.ListView.GetItemAt(e.X, e.Y);
                if (item != null && handler != null)
                {
                    handler(this, new EventArgs<int>(item.Index));
                }
            };
        }

        // The last column takes the width the others leave.
        private void FitLastColumn()
        {
            int count = this.ListView.Columns.Count;
            if (count > 0)
            {
                int others = this.ListView.Columns.Cast<ColumnHeader>().Take(count - 1).Sum(c => c.Width);
                this.ListView.Columns[count - 1].Width = Math.Max(this.ListView.ClientSize.Width - others - 20, 100);
            }
        }
    }

    public class WinFormsTreeView : WinFormsTexoGuiElementBase, ITreeView
    {
        public WinFormsTreeView()
            : base(new TreeView { HideSelection = false })
        {
        }

        public ITreeNode SelectedNode
        {
            get { return this.TreeView.SelectedNode != null ? new WinFormsTreeNode(this.TreeView.SelectedNode) : null; }
        }

        private TreeView TreeView
        {
            get { return (TreeView)this.Control; }
        }

        public object AddNode(string text, object tag, int iconIndex, int? color)
        {
            return AddTo(this.TreeView.Nodes, text, tag, iconIndex, color);
        }

        public object AddNode(object parentNode, string text, object tag, int iconIndex, int? color)
        {
            return AddTo(((TreeNode)parentNode).Nodes, text, tag, iconIndex, color);
        }

        public void SetNodeImageList(string[] imageNames)
        {
            ImageList images = new ImageList();
            images.ImageSize = new Size(16, 16);
            foreach (string imageName in imageNames)
            {
                images.Images.Add(WinFormsIcons.Load(imageName) ?? new Bitmap(16, 16));
            }

            this.TreeView.ImageList = images;
        }

        public void WhenNodeIsSelected(EventHandler handler)
        {
            this.TreeView.AfterSelect += (sender, e) =>
            {
                if (handler != null)
                {
                    handler(sender, e);
                }
            };
        }

        private static TreeNode AddTo(TreeNodeCollection nodes, string text, object tag, int iconIndex, int? color)
        {
            TreeNode node = new TreeNode(text, iconIndex, iconIndex);
            node.Tag = tag;
            if (color.HasValue)
            {
                node.ForeColor = Color.FromArgb(color.Value | unchecked((int)0xFF000000));
            }

            nodes.Add(node);
            return node;
        }

        private class WinFormsTreeNode : ITreeNode
        {
            private readonly TreeNode node;

            public WinFormsTreeNode(TreeNode node)
            {
                this.node = node;
            }

            public object Tag
            {
                get { return this.node.Tag; }
            }
        }
    }
}
