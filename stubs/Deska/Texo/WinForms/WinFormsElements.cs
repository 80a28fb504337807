// Stand-in for the missing Deska framework: the Texo widgets over plain WinForms controls.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Deska.Texo.WinForms
{
    public abstract class WinFormsTexoGuiElementBase : ITexoGuiElement
    {
        private readonly Control control;
        private DockMode dockMode;

        protected WinFormsTexoGuiElementBase(Control control)
        {
            this.control = control;
        }

        public Control Control
        {
            get { return this.control; }
        }

        public bool IsFluid { get; set; }

        public bool IsVisible
        {
            get { return this.control.Visible; }
            set { this.control.Visible = value; }
        }

        public virtual bool IsEnabled
        {
            get { return this.control.Enabled; }
            set { this.control.Enabled = value; }
        }

        public DockMode DockMode
        {
            get { return this.dockMode; }
            set { this.dockMode = value; }
        }

        public int Height
        {
            get { return this.control.Height; }
            set { this.control.Height = value; }
        }

        public Padding ElementPadding
        {
            get { return ToTexo(this.control.Padding); }
            set { this.control.Padding = ToWinForms(value); }
        }

        public Padding ElementMargin
        {
            get { return ToTexo(this.control.Margin); }
            set { this.control.Margin = ToWinForms(value); }
        }

        public int BackgroundColor
        {
            get { return this.control.BackColor.ToArgb(); }
            set { this.control.BackColor = Color.FromArgb(value); }
        }

        public virtual void SetFont(string familyName, float size, bool bold)
        {
            this.control.Font = new Font(familyName, size, bold ? FontStyle.Bold : FontStyle.Regular);
        }

        public void SuspendLayout()
        {
            this.control.SuspendLayout();
        }

        public void ResumeLayout()
        {
            this.control.ResumeLayout();
        }

        public void Dispose()
        {
            this.control.Dispose();
        }

        private static Padding ToTexo(System.Windows.Forms.Padding padding)
        {
            return new Padding(padding.Left, padding.Top, padding.Right, padding.Bottom);
        }

        private static System.Windows.Forms.Padding ToWinForms(Padding padding)
        {
            return new System.Windows.Forms.Padding(padding.Left, padding.Top, padding.Right, padding.Bottom);
        }
    }

    public class WinFormsPanel : WinFormsTexoGuiElementBase, ITexoPanel
    {
        public WinFormsPanel(Panel panel)
            : base(panel)
        {
        }

        public new Panel Control
        {
            get { return (Panel)base.Control; }
        }
    }

    // Any WinForms control placed among Texo elements.
    public class WinFormsCustomControl : WinFormsTexoGuiElementBase
    {
        public WinFormsCustomControl(Control control, bool isFluid)
            : base(control)
        {
            this.IsFluid = isFluid;
        }
    }

    public class WinFormsLabel : WinFormsTexoGuiElementBase, ILabel
    {
        public WinFormsLabel()
            : base(new Label())
        {
        }

        public string Text
        {
            get { return this.Control.Text; }
            set { this.Control.Text = value; }
        }

        public ContentAlignment TextAlign
        {
            get { return (ContentAlignment)Enum.Parse(typeof(ContentAlignment), ((Label)this.Control).TextAlign.ToString()); }
            set { ((Label)this.Control).TextAlign = (System.Drawing.ContentAlignment)Enum.Parse(typeof(System.Drawing.ContentAlignment), value.ToString()); }
        }
    }

    public class WinFormsButton : WinFormsTexoGuiElementBase, IButton
    {
        public WinFormsButton()
            : base(new Button())
        {
        }

        public string Title
        {
            get { return this.Control.Text; }
            set { this.Control.Text = value; }
        }

        public void SetAutoSize(bool autoShrink)
        {
            this.Control.AutoSize = true;
            ((Button)this.Control).AutoSizeMode = autoShrink ? AutoSizeMode.GrowAndShrink : AutoSizeMode.GrowOnly;
        }

        public void WhenClicked(Action<IButton> action)
        {
            this.Control.Click += (sender, e) => action(this);
        }
    }

    public class WinFormsButtonGroupPanel : WinFormsTexoGuiElementBase, IButtonGroupPanel
    {
        public WinFormsButtonGroupPanel()
            : base(new FlowLayoutPanel { FlowDirection = FlowDirection.RightToLeft, AutoSize = true, AutoSizeMode = AutoSizeMode.GrowAndShrink })
        {
        }

        public void AddElement(ITexoGuiElement element)
        {
            this.Control.Controls.Add(((WinFormsTexoGuiElementBase)element).Control);
        }
    }

    public class WinFormsTextBox : WinFormsTexoGuiElementBase, ITextBox
    {
        private Color? foreColor;

        public WinFormsTextBox()
            : base(new RichTextBox { DetectUrls = false, WordWrap = false })
        {
            this.RichTextBox.ScrollBars = RichTextBoxScrollBars.None;
        }

        public string Text
        {
            get { return this.RichTextBox.Text; }
            set { this.RichTextBox.Text = value; }
        }

        public bool ReadOnly
        {
            get { return this.RichTextBox.ReadOnly; }
            set { this.RichTextBox.ReadOnly = value; }
        }

        public bool Multiline
        {
            get { return this.RichTextBox.Multiline; }
            set { this.RichTextBox.Multiline = value; }
        }

        public bool ScrollBars
        {
            get { return this.RichTextBox.ScrollBars != RichTextBoxScrollBars.None; }
            set { this.RichTextBox.ScrollBars = value ? RichTextBoxScrollBars.Both : RichTextBoxScrollBars.None; }
        }

        private RichTextBox RichTextBox
        {
            get { return (RichTextBox)this.Control; }
        }

        public void SetTextForeColor(int argb)
        {
            this.foreColor = Color.FromArgb(argb);
        }

        public void ResetTextForeColor()
        {
            this.foreColor = null;
        }

        public void AppendLine(string text)
        {
            this.Append(text + Environment.NewLine, this.foreColor ?? this.RichTextBox.ForeColor, this.RichTextBox.Font);
        }

        public void AppendText(string text, int argb, string fontFamilyName, float fontSize, bool bold, bool italic)
        {
            FontStyle style = (bold ? FontStyle.Bold : FontStyle.Regular) | (italic ? FontStyle.Italic : FontStyle.Regular);
            this.Append(text, Color.FromArgb(argb), new Font(fontFamilyName, fontSize, style));
        }

        public void MoveToLine(int line)
        {
            int index = this.RichTextBox.GetFirstCharIndexFromLine(Math.Max(0, line - 1));
            if (index >= 0)
            {
                this.RichTextBox.Select(index, 0);
                this.RichTextBox.ScrollToCaret();
                this.RichTextBox.Focus();
            }
        }

        private void Append(string text, Color color, Font font)
        {
            RichTextBox box = this.RichTextBox;
            box.SelectionStart = box.TextLength;
            box.SelectionLength = 0;
            box.SelectionColor = color;
            box.SelectionFont = font;
            box.AppendText(text);
            box.SelectionColor = box.ForeColor;
        }
    }
}
