// Stand-in for the missing Deska framework: the Texo panels, bars and browser over WinForms controls.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Net;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace Deska.Texo.WinForms
{
    public class WinFormsTabbedPanel : WinFormsTexoGuiElementBase, ITexoTabbedPanel
    {
        public WinFormsTabbedPanel()
            : base(new TabControl())
        {
        }

        private TabControl TabControl
        {
            get { return (TabControl)this.Control; }
        }

        public ITexoPanel PrepareContentPanel(object tag, string title, bool closable)
        {
            TabPage page = new TabPage(title);
            page.Tag = tag;
            Panel panel = new Panel { Dock = DockStyle.Fill };
            page.Controls.Add(panel);
            this.TabControl.TabPages.Add(page);
            return new WinFormsPanel(panel);
        }

        public void WhenTabActivated(Action<object> action)
        {
            this.TabControl.SelectedIndexChanged += (sender, e) =>
            {
                if (this.TabControl.SelectedTab != null)
                {
                    action(this.TabControl.SelectedTab.Tag);
                }
            };
        }

        public void ActivateTabByTitle(string title)
        {
            foreach (TabPage page in this.TabControl.TabPages)
            {
                if (page.Text == title)
                {
                    this.TabControl.SelectedTab = page;
                }
            }
        }
    }

    // A panel whose content is replaced by a label (such as "Map is empty") while it is hidden.
    public class WinFormsHidablePanel : WinFormsTexoGuiElementBase, IHidablePanel
    {
        private readonly WinFormsLabel hideLabel = new WinFormsLabel();
        private readonly WinFormsPanel contentPanel = new WinFormsPanel(new Panel());

        public WinFormsHidablePanel()
            : base(new Panel())
        {
            this.hideLabel.Control.Dock = DockStyle.Fill;
            this.hideLabel.TextAlign = ContentAlignment.MiddleCenter;
            this.contentPanel.Control.Dock = DockStyle.Fill;
            this.Control.Controls.Add(this.contentPanel.Control);
            this.Control.Controls.Add(this.hideLabel.Control);
            this.IsContentPanelVisible = false;
        }

        public ILabel HideLabel
        {
            get { return this.hideLabel; }
        }

        public ITexoPanel ContentPanel
        {
            get { return this.contentPanel; }
        }

        public bool IsContentPanelVisible
        {
            get { return this.contentPanel.Control.Visible; }
            set
            {
                this.contentPanel.Control.Visible = value;
                this.hideLabel.Control.Visible = !value;
            }
        }
    }

    // Mono has no working WebBrowser control: this one shows the text of HTML pages in a read-only text box.
    public class WinFormsWebBrowser : WinFormsTexoGuiElementBase, IWebBrowser
    {
        private readonly List<Uri> history = new List<Uri>();
        private int historyIndex = -1;
        private string html;

        public WinFormsWebBrowser()
            : base(new RichTextBox { ReadOnly = true, BackColor = SystemColors.Window, DetectUrls = true })
        {
        }

        public event EventHandler Navigated;

        public string Html
        {
            get { return this.html; }
            set
            {
                this.html = value;
                this.Control.Text = HtmlToText(value);
                this.OnNavigated();
            }
        }

        public bool CanGoBack
        {
            get { return this.historyIndex > 0; }
        }

        public bool CanGoForward
        {
            get { return this.historyIndex < this.history.Count - 1; }
        }

        public void NavigateTo(Uri location)
        {
            this.history.RemoveRange(this.historyIndex + 1, this.history.Count - this.historyIndex - 1);
            this.history.Add(location);
            this.historyIndex = this.history.Count - 1;
            this.Show(location);
        }

        public void MoveBack()
        {
            if (this.CanGoBack)
            {
                this.historyIndex--;
                this.Show(this.history[this.historyIndex]);
            }
        }

        public void MoveForward()
        {
            if (this.CanGoForward)
            {
                this.historyIndex++;
                this.Show(this.history[this.historyIndex]);
            }
        }

        private static string HtmlToText(string htmlText)
        {
            if (htmlText == null)
            {
                return string.Empty;
            }

            string text = Regex.Replace(htmlText, @"<(script|style)[^>]*>.*?</\1>", string.Empty, RegexOptions.Singleline | RegexOptions.IgnoreCase);
            text = Regex.Replace(text, @"<(br|/p|/h\d|/li|/tr|/div)[^>]*>", "\n", RegexOptions.IgnoreCase);
            text = Regex.Replace(text, "<[^>]+>", string.Empty);
            text = Regex.Replace(text, @"[ \t]+", " ");
            text = Regex.Replace(text, @"\n\s*\n\s*\n+", "\n\n");
            return WebUtility.HtmlDecode(text).Trim();
        }

        private void Show(Uri location)
        {
            string pageHtml;
            if (location.IsFile)
            {
                pageHtml = File.Exists(location.LocalPath) ? File.ReadAllText(location.LocalPath) : "Page not found: " + location.LocalPath;
            }
            else
            {
                pageHtml = location.ToString();
            }

            this.html = pageHtml;
            this.Control.Text = location + Environment.NewLine + Environment.NewLine + HtmlToText(pageHtml);
            this.OnNavigated();
        }

        private void OnNavigated()
        {
            if (this.Navigated != null)
            {
                this.Navigated(this, EventArgs.Empty);
            }
        }
    }

    public class WinFormsMenuStrip : ITexoMenuStrip
    {
        private readonly MenuStrip menuStrip;

        public WinFormsMenuStrip(MenuStrip menuStrip)
        {
            this.menuStrip = menuStrip;
        }

        public MenuStrip MenuStrip
        {
            get { return this.menuStrip; }
        }

        public bool IsEnabled
        {
            get { return this.menuStrip.Enabled; }
            set { this.menuStrip.Enabled = value; }
        }
    }

    public class WinFormsStatusStrip : ITexoStatusStrip
    {
        private readonly StatusStrip statusStrip;

        public WinFormsStatusStrip(StatusStrip statusStrip)
        {
            this.statusStrip = statusStrip;
        }

        public ITexoStatusStripLabel AddLabel(string id, bool spring)
        {
            ToolStripStatusLabel label = new ToolStripStatusLabel();
            label.Name = id;
            label.Spring = spring;
            label.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.statusStrip.Items.Add(label);
            return new WinFormsStatusStripLabel(label);
        }

        private class WinFormsStatusStripLabel : ITexoStatusStripLabel
        {
            private readonly ToolStripStatusLabel label;

            public WinFormsStatusStripLabel(ToolStripStatusLabel label)
            {
                this.label = label;
            }

            public string Text
            {
                get { return this.label.Text; }
                set { this.label.Text = value; }
            }
        }
    }

    // Icons are read from the program's Icons folder; missing ones are left out.
    public static class WinFormsIcons
    {
        public static Image Load(string iconName)
        {
            if (string.IsNullOrEmpty(iconName))
            {
                return null;
            }

            string path = System.IO.Path.Combine(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Icons"), iconName);
            return File.Exists(path) ? Image.FromFile(path) : null;
        }

        // A plain check mark image, for check images that are missing.
        public static Image CreateMark(bool isChecked)
        {
            Bitmap bitmap = new Bitmap(16, 16);
            using (Graphics g = Graphics.FromImage(bitmap))
            {
                g.DrawRectangle(Pens.Gray, 2, 2, 11, 11);
                if (isChecked)
                {
                    g.FillRectangle(Brushes.SeaGreen, 4, 4, 8, 8);
                }
            }

            return bitmap;
        }
    }
}
