// Stand-in for the missing Deska framework: a block holding a label whose text wraps to the width of its container.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Deska.FluentWindows.BuildingBlocks
{
    public class MultilineLabelBlock : IBuildingBlock
    {
        private readonly string text;
        private Action<PanelBuilder> panelBuilderAction;
        private Action<LabelBuilder> labelBuilderAction;
        private PanelBuilder panelBuilder;
        private bool? visible;

        public MultilineLabelBlock(string text)
        {
            this.text = text;
        }

        public void PanelBuilderAction(Action<PanelBuilder> action)
        {
            this.panelBuilderAction = action;
        }

        public void LabelBuilderAction(Action<LabelBuilder> action)
        {
            this.labelBuilderAction = action;
        }

        public MultilineLabelBlock Visible()
        {
            this.SetVisible(true);
            return this;
        }

        public MultilineLabelBlock Hidden()
        {
            this.SetVisible(false);
            return this;
        }

        public void BuildInto(Control container)
        {
            Panel panel = new Panel();
            container.Controls.Add(panel);
            this.panelBuilder = new PanelBuilder(panel).Dock(DockStyle.Top).AutoSize(AutoSizeMode.GrowAndShrink);
            if (this.panelBuilderAction != null)
            {
                this.panelBuilderAction(this.panelBuilder);
            }

            LabelBuilder labelBuilder = this.panelBuilder.AddLabel(this.text);
            if (this.labelBuilderAction != null)
            {
                this.labelBuilderAction(labelBuilder);
            }

            Label label = labelBuilder.Control;
            label.AutoSize = true;
            EventHandler wrap = (sender, e) => label.MaximumSize = new Size(Math.Max(container.ClientSize.Width - 30, 50), 0);
            container.Resize += wrap;
            wrap(null, EventArgs.Empty);
            if (this.visible.HasValue)
            {
                panel.Visible = this.visible.Value;
            }
        }

        private void SetVisible(bool isVisible)
        {
            this.visible = isVisible;
            if (this.panelBuilder != null)
            {
                this.panelBuilder.Control.Visible = isVisible;
            }
        }
    }
}
