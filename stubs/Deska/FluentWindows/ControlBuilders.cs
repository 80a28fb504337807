// Stand-in for the missing Deska framework: the fluent builders of buttons, labels and text boxes.
using System.Windows.Forms;

namespace Deska.FluentWindows
{
    public class ButtonBuilder : ControlBuilderBase<ButtonBuilder, Button>
    {
        public ButtonBuilder(Button button)
            : base(button)
        {
        }

        public Button Button
        {
            get { return this.Control; }
        }

        public ButtonBuilder SetAsDefault()
        {
            Form form = this.Control.FindForm();
            if (form != null)
            {
                form.AcceptButton = this.Control;
            }

            return this;
        }

        public ButtonBuilder SetAsCancelButton()
        {
            Form form = this.Control.FindForm();
            if (form != null)
            {
                form.CancelButton = this.Control;
            }

            return this;
        }
    }

    public class LabelBuilder : ControlBuilderBase<LabelBuilder, Label>
    {
        public LabelBuilder(Label label)
            : base(label)
        {
        }

        public LabelBuilder TextAlign(System.Drawing.ContentAlignment alignment)
        {
            this.Control.TextAlign = alignment;
            return this;
        }
    }

    public class TextBoxBuilder : ControlBuilderBase<TextBoxBuilder, TextBox>
    {
        public TextBoxBuilder(TextBox textBox)
            : base(textBox)
        {
        }

        public TextBoxBuilder Multiline()
        {
            this.Control.Multiline = true;
            return this;
        }

        public TextBoxBuilder ScrollBars(ScrollBars scrollBars)
        {
            this.Control.ScrollBars = scrollBars;
            return this;
        }

        public TextBoxBuilder OnEnter(System.EventHandler handler)
        {
            this.Control.Enter += handler;
            return this;
        }

        public TextBoxBuilder OnLeave(System.EventHandler handler)
        {
            this.Control.Leave += handler;
            return this;
        }

        public TextBoxBuilder OnKeyDown(KeyEventHandler handler)
        {
            this.Control.KeyDown += handler;
            return this;
        }

        public TextBoxBuilder OnKeyUp(KeyEventHandler handler)
        {
            this.Control.KeyUp += handler;
            return this;
        }

        public TextBoxBuilder OnKeyPress(KeyPressEventHandler handler)
        {
            this.Control.KeyPress += handler;
            return this;
        }
    }

    public class RichTextBoxBuilder : ControlBuilderBase<RichTextBoxBuilder, RichTextBox>
    {
        private int maxLines;

        public RichTextBoxBuilder(RichTextBox richTextBox)
            : base(richTextBox)
        {
        }

        public RichTextBox RichTextBox
        {
            get { return this.Control; }
        }

        public RichTextBoxBuilder Multiline()
        {
            this.Control.Multiline = true;
            return this;
        }

        public RichTextBoxBuilder ReadOnly(bool readOnly)
        {
            this.Control.ReadOnly = readOnly;
            return this;
        }

        public RichTextBoxBuilder ScrollBars(RichTextBoxScrollBars scrollBars)
        {
            this.Control.ScrollBars = scrollBars;
            return this;
        }

        // Keeps only the last given number of lines when text is appended with AppendLine.
        public RichTextBoxBuilder MaxLines(int lines)
        {
            this.maxLines = lines;
            return this;
        }

        public RichTextBoxBuilder AppendLine(string text)
        {
            this.Control.AppendText(text + System.Environment.NewLine);
            if (this.maxLines > 0 && this.Control.Lines.Length > this.maxLines)
            {
                int cut = this.Control.GetFirstCharIndexFromLine(this.Control.Lines.Length - this.maxLines);
                this.Control.Select(0, cut);
                this.Control.SelectedText = string.Empty;
            }

            return this;
        }
    }
}
