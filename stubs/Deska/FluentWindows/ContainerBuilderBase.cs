// Stand-in for the missing Deska framework: the fluent builder of a control that holds other controls.
using System.Windows.Forms;

namespace Deska.FluentWindows
{
    // A reusable piece of GUI that builds itself into a container.
    public interface IBuildingBlock
    {
        void BuildInto(Control container);
    }

    public abstract class ContainerBuilderBase<TBuilder, TControl> : ControlBuilderBase<TBuilder, TControl>
        where TBuilder : ContainerBuilderBase<TBuilder, TControl>
        where TControl : Control
    {
        protected ContainerBuilderBase(TControl control)
            : base(control)
        {
        }

        public PanelBuilder AddPanel(string name, DockStyle dockStyle)
        {
            Panel panel = new Panel();
            panel.Name = name;
            this.AddControl(panel);
            return new PanelBuilder(panel).Dock(dockStyle);
        }

        public PanelBuilder AddPanel(DockStyle dockStyle)
        {
            return this.AddPanel(null, dockStyle);
        }

        public TableLayoutPanelBuilder AddTableLayoutPanel(DockStyle dockStyle, int columns, int rows)
        {
            TableLayoutPanel panel = new TableLayoutPanel();
            panel.ColumnCount = columns;
            panel.RowCount = rows;
            this.AddControl(panel);
            return new TableLayoutPanelBuilder(panel).Dock(dockStyle);
        }

        public FlowLayoutPanelBuilder AddFlowLayoutPanel(DockStyle dockStyle, FlowDirection flowDirection)
        {
            FlowLayoutPanel panel = new FlowLayoutPanel();
            panel.FlowDirection = flowDirection;
            this.AddControl(panel);
            return new FlowLayoutPanelBuilder(panel).Dock(dockStyle);
        }

        public TextBoxBuilder AddTextBox(string name)
        {
            TextBox textBox = new TextBox();
            textBox.Name = name;
            this.AddControl(textBox);
            return new TextBoxBuilder(textBox);
        }

        public RichTextBoxBuilder AddRichTextBox(string name)
        {
            RichTextBox textBox = new RichTextBox();
            textBox.Name = name;
            this.AddControl(textBox);
            return new RichTextBoxBuilder(textBox);
        }

        public LabelBuilder AddLabel(string text)
        {
            Label label = new Label();
            label.Text = text;
            label.AutoSize = true;
            this.AddControl(label);
            return new LabelBuilder(label);
        }

        public ButtonBuilder AddButton(string name, string text, System.EventHandler clickHandler)
        {
            Button button = new Button();
            button.Name = name;
            button.Text = text;
            button.Click += (sender, e) =>
            {
                if (clickHandler != null)
                {
                    clickHandler(sender, e);
                }
            };
            this.AddControl(button);
            return new ButtonBuilder(button);
        }

        public ButtonBuilder AddDialogButton(string name, string text, DialogResult dialogResult)
        {
            ButtonBuilder builder = this.AddButton(name, text, null);
            builder.Button.DialogResult = dialogResult;
            return builder;
        }

        public TBlock Add<TBlock>(TBlock block) where TBlock : IBuildingBlock
        {
            block.BuildInto(this.Control);
            return block;
        }

        public TBuilder Remove(PanelBuilder panelBuilder)
        {
            this.Control.Controls.Remove(panelBuilder.Control);
            panelBuilder.Control.Dispose();
            return (TBuilder)this;
        }

        protected virtual void AddControl(Control control)
        {
            this.Control.Controls.Add(control);
        }
    }

    public class PanelBuilder : ContainerBuilderBase<PanelBuilder, Panel>
    {
        public PanelBuilder(Panel panel)
            : base(panel)
        {
        }

        public PanelBuilder AutoSize(AutoSizeMode autoSizeMode)
        {
            this.Control.AutoSize = true;
            this.Control.AutoSizeMode = autoSizeMode;
            return this;
        }

        public PanelBuilder BorderStyle(BorderStyle borderStyle)
        {
            this.Control.BorderStyle = borderStyle;
            return this;
        }
    }

    public class FormBuilder : ContainerBuilderBase<FormBuilder, Form>
    {
        public FormBuilder(Form form, string name)
            : base(form)
        {
            form.Name = name;
        }

        public FormBuilder Size(int width, int height)
        {
            this.Control.Size = new System.Drawing.Size(width, height);
            return this;
        }
    }

    public class FlowLayoutPanelBuilder : ContainerBuilderBase<FlowLayoutPanelBuilder, FlowLayoutPanel>
    {
        public FlowLayoutPanelBuilder(FlowLayoutPanel panel)
            : base(panel)
        {
        }

        public FlowLayoutPanelBuilder AutoSize(AutoSizeMode autoSizeMode)
        {
            this.Control.AutoSize = true;
            this.Control.AutoSizeMode = autoSizeMode;
            return this;
        }
    }

    public class TableLayoutPanelBuilder : ContainerBuilderBase<TableLayoutPanelBuilder, TableLayoutPanel>
    {
        private int column;
        private int row;

        public TableLayoutPanelBuilder(TableLayoutPanel panel)
            : base(panel)
        {
        }

        public TableLayoutPanelBuilder AutoSize(AutoSizeMode autoSizeMode)
        {
            this.Control.AutoSize = true;
            this.Control.AutoSizeMode = autoSizeMode;
            return this;
        }

        public TableLayoutPanelBuilder AddColumn(SizeType sizeType, float width)
        {
            this.Control.ColumnStyles.Add(new ColumnStyle(sizeType, width));
            return this;
        }

        public TableLayoutPanelBuilder GoToCell(int column, int row)
        {
            this.column = column;
            this.row = row;
            return this;
        }

        protected override void AddControl(Control control)
        {
            this.Control.Controls.Add(control, this.column, this.row);
        }
    }
}
