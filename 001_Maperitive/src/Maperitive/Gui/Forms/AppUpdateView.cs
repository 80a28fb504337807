// The update notice strip above the map: a title, the text and the buttons the update presenters ask for.
using System;
using System.Drawing;
using System.Windows.Forms;
using Deska.Infrastructure;
using Deska.Texo.WinForms;
using Maperitive.Gui.Services;
using Maperitive.Gui.Views;

namespace Maperitive.Gui.Forms
{
    /// <summary>
    /// Build has to run before Show or HideView, because both use the controls it creates, and the
    /// panel stays hidden until Show.
    /// </summary>
    public class AppUpdateView : IAppUpdateView
    {
        private readonly IMaperitiveDesktop desktop;
        private readonly ISyncContext syncContext;
        private Panel panel;
        private Label titleLabel;
        private TextBox contentBox;
        private FlowLayoutPanel buttonsPanel;

        public AppUpdateView(IMaperitiveDesktop desktop, ISyncContext syncContext)
        {
            this.desktop = desktop;
            this.syncContext = syncContext;
        }

        public event EventHandler Hiding;

        public void Build()
        {
            this.syncContext.Run(() =>
            {
                this.panel = new Panel { Dock = DockStyle.Top, Height = 160, Visible = false, BackColor = ColorTranslator.FromHtml("#C8E4E3") };
                this.titleLabel = new Label { Dock = DockStyle.Top, Font = new Font(SystemFonts.DefaultFont, FontStyle.Bold), Height = 20 };
                this.contentBox = new TextBox { Dock = DockStyle.Fill, Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Vertical };
                this.buttonsPanel = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 34, FlowDirection = FlowDirection.RightToLeft };
                // The Fill text box is added first because WinForms docks controls in reverse
                // order of the collection, so the box only gets the space that the title and the
                // button strip leave.
                this.panel.Controls.Add(this.contentBox);
                this.panel.Controls.Add(this.buttonsPanel);
                this.panel.Controls.Add(this.titleLabel);

                // The desktop's noticeboard panel has to be a WinFormsPanel, otherwise this cast
                // throws an InvalidCastException.
                WinFormsPanel noticeboard = (WinFormsPanel)this.desktop.NoticeboardPanel;
                noticeboard.Control.Controls.Add(this.panel);
            });
        }

        public void Show(string title, string content, Action<int> onButtonClickedAction, params string[] buttons)
        {
            this.syncContext.Post(() =>
            {
                this.titleLabel.Text = title;
                // CRLF becomes LF first so that the second Replace does not double the existing
                // pairs: "a\r\nb\nc" becomes "a\nb\nc", and then every LF becomes
                // Environment.NewLine, which a multiline TextBox needs to break lines.
                this.contentBox.Text = content.Replace("\r\n", "\n").Replace("\n", Environment.NewLine);
                // Disposing a control removes it from its parent's collection, so the loop
                // disposes index 0 until none are left.
                while (this.buttonsPanel.Controls.Count > 0)
                {
                    this.buttonsPanel.Controls[0].Dispose();
                }

                // The panel flows right to left, so the first button added sits at the right edge;
                // adding them last to first leaves them in array order, e.g. {"Later","Update"}
                // shows "Later" left of "Update".
                for (int i = buttons.Length - 1; i >= 0; i--)
                {
                    // The copy gives each handler its own index; capturing i directly would make
                    // every button report -1, the value i has when the loop ends.
                    int buttonIndex = i;
                    Button button = new Button { Text = buttons[i], AutoSize = true };
                    button.Click += (s, e) => onButtonClickedAction(buttonIndex);
                    this.buttonsPanel.Controls.Add(button);
                }

                this.panel.Visible = true;
                // The noticeboard container is made visible too, or the panel would not show
                // inside it.
                this.panel.Parent.Visible = true;
            });
        }

        public void HideView()
        {
            // Hiding is raised on the calling thread, before the panel's hiding is posted to the
            // sync context.
            if (this.Hiding != null)
            {
                this.Hiding(this, EventArgs.Empty);
            }

            this.syncContext.Post(() => this.panel.Visible = false);
        }

        public void Dispose()
        {
            if (this.panel != null)
            {
                this.panel.Dispose();
                this.panel = null;
            }
        }
    }
}
