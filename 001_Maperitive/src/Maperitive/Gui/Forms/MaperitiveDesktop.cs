// The main window layout: menu, noticeboard, map and document tabs, "Toolbox" and "Log" tabs, floating windows, status strip.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Brejc.Common.Props;
using Deska.Mvp;
using Deska.Texo;
using Deska.Texo.WinForms;
using Deska.Texo.WinForms.WinFormsEx;
using Karta;
using Maperitive.Gui.Services;
using Maperitive.Gui.Views;

namespace Maperitive.Gui.Forms
{
    /// <summary>
    /// The constructor builds the whole layout at once. Tabbed panels go either into the document
    /// tabs or into a named tab area, and floating panels get their own window owned by the main
    /// form.
    /// </summary>
    public class MaperitiveDesktop : IMaperitiveDesktop
    {
        private readonly Form mainForm;
        private readonly Control mapControl;
        private readonly MenuStrip menuStrip;
        private readonly WinFormsMenuStrip applicationMenu;
        private readonly WinFormsStatusStrip statusStrip;
        private readonly WinFormsPanel noticeboardPanel;
        /// <summary>
        /// Holds the map tab and document panels. It is also the fallback for any tab name that has
        /// no area of its own.
        /// </summary>
        private readonly TabControl documentTabs = new TabControl { Dock = DockStyle.Fill };
        /// <summary>
        /// Keys are matched without regard to case, so "toolbox" and "Toolbox" find the same area.
        /// </summary>
        private readonly Dictionary<string, TabControl> tabAreas = new Dictionary<string, TabControl>(StringComparer.OrdinalIgnoreCase);
        private readonly TabPage mapTab = new TabPage("Map");

        public MaperitiveDesktop(IMaperitiveMainView mainView, IMapDisplay mapDisplay, MenuStrip menuStrip)
        {
            // The main view has to be a Form or the cast throws. The map display may be a
            // non-control, in which case mapControl is null and the map tab stays empty.
            this.mainForm = (Form)mainView;
            this.mapControl = mapDisplay as Control;
            this.menuStrip = menuStrip;
            this.applicationMenu = new WinFormsMenuStrip(menuStrip);

            StatusStrip winStatusStrip = new StatusStrip();
            this.statusStrip = new WinFormsStatusStrip(winStatusStrip);

            // Starts hidden. AutoSize together with top docking makes it take only the height of
            // whatever is put into it.
            Panel notices = new Panel { Dock = DockStyle.Top, AutoSize = true, Visible = false };
            this.noticeboardPanel = new WinFormsPanel(notices);

            if (this.mapControl != null)
            {
                this.mapControl.Dock = DockStyle.Fill;
                this.mapTab.Controls.Add(this.mapControl);
            }

            this.documentTabs.TabPages.Add(this.mapTab);

            TabControl toolbox = this.CreateTabArea("Toolbox");
            TabControl log = this.CreateTabArea("Log");

            // bottomSplit has the documents-plus-toolbox row on top and the log below. rightSplit
            // has the documents on the left and the toolbox on the right.
            SplitContainer bottomSplit = new SplitContainer { Dock = DockStyle.Fill, Orientation = Orientation.Horizontal };
            SplitContainer rightSplit = new SplitContainer { Dock = DockStyle.Fill, Orientation = Orientation.Vertical };
            rightSplit.Panel1.Controls.Add(this.documentTabs);
            rightSplit.Panel2.Controls.Add(toolbox);
            bottomSplit.Panel1.Controls.Add(rightSplit);
            bottomSplit.Panel2.Controls.Add(log);

            this.mainForm.SuspendLayout();
            // Docking runs from the last added control to the first. The fill-docked split is
            // added first, so it is laid out last and gets only the space left by the noticeboard,
            // menu and status strip.
            this.mainForm.Controls.Add(bottomSplit);
            this.mainForm.Controls.Add(notices);
            this.mainForm.Controls.Add(menuStrip);
            this.mainForm.Controls.Add(winStatusStrip);
            this.mainForm.MainMenuStrip = menuStrip;
            this.mainForm.ResumeLayout(true);

            // the desktop is built when the form is already shown, so the split sizes are known after the layout above
            bottomSplit.SplitterDistance = Math.Max(50, bottomSplit.Height * 3 / 4);
            // Three quarters go to the upper and left parts, with at least 50 pixels. A height of
            // 600 gives 450 above and 150 for the log, and a height of 40 gives 30, which is
            // raised to 50.
            rightSplit.SplitterDistance = Math.Max(50, rightSplit.Width * 3 / 4);
        }

        public Form MainForm
        {
            get { return this.mainForm; }
        }

        public ITexoMenuStrip ApplicationMenu
        {
            get { return this.applicationMenu; }
        }

        public ITexoStatusStrip StatusStrip
        {
            get { return this.statusStrip; }
        }

        public ITexoPanel NoticeboardPanel
        {
            get { return this.noticeboardPanel; }
        }

        /// <summary>
        /// Floating gives a separate window and Document gives the document tabs. Any other
        /// placement looks up tabName, and an unknown name also lands in the document tabs.
        /// </summary>
        public IDockablePanel CreateDockablePanel(DockablePanelPlacement placement, string tabName, string title)
        {
            switch (placement)
            {
                case DockablePanelPlacement.Floating:
                    return new FloatingDockablePanel(this.mainForm, title);
                case DockablePanelPlacement.Document:
                    return new TabbedDockablePanel(this.documentTabs, title);
                default:
                    return new TabbedDockablePanel(this.GetTabArea(tabName), title);
            }
        }

        public void ActivateMapPanel()
        {
            // May be called from any thread: the tab switch and focus run on the form's thread.
            this.OnGuiThread(() =>
            {
                this.documentTabs.SelectedTab = this.mapTab;
                if (this.mapControl != null)
                {
                    // on Mono Focus() leaves the form's active control (the prompt) as it is
                    this.mainForm.ActiveControl = this.mapControl;
                    this.mapControl.Focus();
                }
            });
        }

        /// <summary>
        /// The desktop keeps no user settings: this method and PersistSettings read and write
        /// nothing.
        /// </summary>
        public void ConsumeSettings(PropertiesSchemaBuilder schemaBuilder, IUserSettings settings)
        {
        }

        public void PersistSettings(IUserSettings settings)
        {
        }

        private TabControl GetTabArea(string tabName)
        {
            TabControl area;
            // A null name is looked up as the empty string, which no area has, so it falls back to
            // the document tabs, as does any name other than "Toolbox" or "Log".
            return this.tabAreas.TryGetValue(tabName ?? string.Empty, out area) ? area : this.documentTabs;
        }

        private TabControl CreateTabArea(string name)
        {
            TabControl area = new TabControl { Dock = DockStyle.Fill };
            // The indexer overwrites, so a second area with the same name replaces the first in
            // later lookups.
            this.tabAreas[name] = area;
            return area;
        }

        private void OnGuiThread(Action action)
        {
            // InvokeRequired is false before the handle exists, and BeginInvoke needs a handle, so
            // without one the action runs at once on the calling thread. BeginInvoke queues the
            // action and does not wait for it.
            if (this.mainForm.IsHandleCreated && this.mainForm.InvokeRequired)
            {
                this.mainForm.BeginInvoke(action);
            }
            else
            {
                action();
            }
        }

        /// <summary>A tab page in one of the desktop's tab areas; a closable one shows a close mark after its title.</summary>
        private class TabbedDockablePanel : IDockablePanel
        {
            /// <summary>
            /// Three spaces and a multiplication sign, appended to the titles of closable tabs.
            /// </summary>
            private const string CloseMark = "   \u00D7";
            private readonly TabControl tabs;
            private readonly TabPage page;
            /// <summary>
            /// Turns true once and is never reset, so the tab keeps its close mark and its mouse
            /// handler from then on.
            /// </summary>
            private bool closable;

            public TabbedDockablePanel(TabControl tabs, string title)
            {
                this.tabs = tabs;
                this.page = new TabPage(title ?? string.Empty);
            }

            public ITexoPanel PrepareContentPanel(IView view, string title)
            {
                return this.PrepareContentPanel(view, title, false);
            }

            public ITexoPanel PrepareContentPanel(IView view, string title, bool closable)
            {
                Panel panel = new Panel { Dock = DockStyle.Fill };
                // The handler is attached to the shared TabControl only on the first closable
                // request, so repeated calls do not add it twice. Each closable panel in an area
                // has its own handler, which checks only its own page.
                if (closable && !this.closable)
                {
                    this.closable = true;
                    this.tabs.MouseUp += this.OnTabsMouseUp;
                }

                // A null title keeps the page's current text. SetContentPanelTitle adds the close
                // mark when the panel is closable.
                this.SetContentPanelTitle(view, title ?? this.page.Text);
                this.page.Controls.Add(panel);
                // Checked so that preparing content again does not add the same page a second
                // time.
                if (!this.tabs.TabPages.Contains(this.page))
                {
                    this.tabs.TabPages.Add(this.page);
                }

                return new WinFormsPanel(panel);
            }

            public void SetContentPanelIcon(string iconName)
            {
            }

            public void SetContentPanelTitle(IView view, string title)
            {
                // The mark is added once: "Layers" becomes "Layers   ×", and a title that already
                // ends with the mark is kept as it is. A null title is left null.
                this.page.Text = this.closable && title != null && !title.EndsWith(CloseMark, StringComparison.Ordinal) ? title + CloseMark : title;
            }

            public void ShowPanel()
            {
                // A page removed by HidePanel is added back at the end of the tab strip before it
                // is selected.
                if (!this.tabs.TabPages.Contains(this.page))
                {
                    this.tabs.TabPages.Add(this.page);
                }

                this.tabs.SelectedTab = this.page;
            }

            public void HidePanel()
            {
                // Removes the page from the tabs without disposing it, so ShowPanel can bring it
                // back with its controls.
                this.tabs.TabPages.Remove(this.page);
            }

            // A click on the close mark, or a middle click anywhere on the tab, closes it.
            private void OnTabsMouseUp(object sender, MouseEventArgs e)
            {
                // Every closable panel in the area receives every mouse-up on the tab strip. Each
                // one finds its own page, and an index of -1 means that page is hidden.
                int index = this.tabs.TabPages.IndexOf(this.page);
                if (index < 0)
                {
                    return;
                }

                Rectangle tab = this.tabs.GetTabRect(index);
                // The rightmost 20 pixels of the tab count as the close mark. For a tab spanning x
                // 100 to 180, a left click at 165 closes it and a click at 150 does not.
                if (tab.Contains(e.Location) && (e.Button == MouseButtons.Middle || (e.Button == MouseButtons.Left && e.X >= tab.Right - 20)))
                {
                    this.HidePanel();
                }
            }
        }

        /// <summary>A tool window owned by the main window.</summary>
        private class FloatingDockablePanel : IDockablePanel
        {
            private readonly Form owner;
            private readonly Form window;

            public FloatingDockablePanel(Form owner, string title)
            {
                this.owner = owner;
                this.window = new Form
                {
                    Text = title ?? string.Empty,
                    FormBorderStyle = FormBorderStyle.SizableToolWindow,
                    ShowInTaskbar = false,
                    StartPosition = FormStartPosition.CenterParent,
                    Width = 400,
                    Height = 500,
                };
                // A close by the user only hides the window, so the same panel can be shown again.
                // Other close reasons, such as the owner closing, are let through.
                this.window.FormClosing += (s, e) =>
                {
                    if (e.CloseReason == CloseReason.UserClosing)
                    {
                        e.Cancel = true;
                        this.window.Hide();
                    }
                };
            }

            public ITexoPanel PrepareContentPanel(IView view, string title)
            {
                return this.PrepareContentPanel(view, title, false);
            }

            public ITexoPanel PrepareContentPanel(IView view, string title, bool closable)
            {
                Panel panel = new Panel { Dock = DockStyle.Fill };
                // The closable flag has no effect here, and a null title keeps the window's
                // current text.
                this.window.Text = title ?? this.window.Text;
                this.window.Controls.Add(panel);
                return new WinFormsPanel(panel);
            }

            public void SetContentPanelIcon(string iconName)
            {
            }

            public void SetContentPanelTitle(IView view, string title)
            {
                this.window.Text = title;
            }

            public void ShowPanel()
            {
                if (!this.window.Visible)
                {
                    // Show with an owner keeps the tool window above the main window. It is called
                    // only while the window is hidden.
                    this.window.Show(this.owner);
                }
            }

            public void HidePanel()
            {
                this.window.Hide();
            }
        }
    }
}
