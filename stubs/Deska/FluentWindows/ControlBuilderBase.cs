// Stand-in for the missing Deska framework: the fluent builder of one WinForms control (the base of all builders).
using System.Drawing;
using System.Windows.Forms;

namespace Deska.FluentWindows
{
    public abstract class ControlBuilderBase<TBuilder, TControl>
        where TBuilder : ControlBuilderBase<TBuilder, TControl>
        where TControl : Control
    {
        private readonly TControl control;

        protected ControlBuilderBase(TControl control)
        {
            this.control = control;
        }

        public TControl Control
        {
            get { return this.control; }
        }

        public int Height
        {
            get { return this.control.Height; }
        }

        public TBuilder Dock(DockStyle dockStyle)
        {
            this.control.Dock = dockStyle;

            // WinForms docks the last added control first: the filling control must be docked last.
            if (dockStyle == DockStyle.Fill)
            {
                this.control.BringToFront();
            }

            return (TBuilder)this;
        }

        public TBuilder Anchor(AnchorStyles anchorStyles)
        {
            this.control.Anchor = anchorStyles;
            return (TBuilder)this;
        }

        public TBuilder Margin(int margin)
        {
            this.control.Margin = new Padding(margin);
            return (TBuilder)this;
        }

        public TBuilder Margin(int left, int top, int right, int bottom)
        {
            this.control.Margin = new Padding(left, top, right, bottom);
            return (TBuilder)this;
        }

        public TBuilder Padding(int padding)
        {
            this.control.Padding = new Padding(padding);
            return (TBuilder)this;
        }

        public TBuilder Padding(int left, int top, int right, int bottom)
        {
            this.control.Padding = new Padding(left, top, right, bottom);
            return (TBuilder)this;
        }

        public TBuilder Font(string familyName, float size)
        {
            this.control.Font = new Font(familyName, size);
            return (TBuilder)this;
        }

        public TBuilder FontSize(double scale)
        {
            Font font = this.control.Font;
            this.control.Font = new Font(font.FontFamily, (float)(font.Size * scale), font.Style);
            return (TBuilder)this;
        }

        public TBuilder AutoSize(bool autoSize)
        {
            this.control.AutoSize = autoSize;
            return (TBuilder)this;
        }

        public TBuilder Text(string text)
        {
            this.control.Text = text;
            return (TBuilder)this;
        }

        public TBuilder BackColor(string color)
        {
            this.control.BackColor = ColorTranslator.FromHtml(color);
            return (TBuilder)this;
        }

        public TBuilder MinHeight(int height)
        {
            this.control.MinimumSize = new Size(this.control.MinimumSize.Width, height);
            return (TBuilder)this;
        }

        public TBuilder Visible()
        {
            this.control.Visible = true;
            return (TBuilder)this;
        }

        public TBuilder Hidden()
        {
            this.control.Visible = false;
            return (TBuilder)this;
        }

        public TBuilder Enable()
        {
            this.control.Enabled = true;
            return (TBuilder)this;
        }

        public TBuilder Disable()
        {
            this.control.Enabled = false;
            return (TBuilder)this;
        }
    }
}
