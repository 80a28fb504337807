// The rest of MandatoryUpdateDialog: the button panel with the Update button.
using Deska.Texo;

namespace Maperitive.Gui.Views
{
    public partial class MandatoryUpdateDialog
    {
        /// <summary>
        /// Builds a button group with one Update button styled from the current theme. Its click
        /// goes to OnUpdateButtonClicked, and the button is kept in updateButton for the rest of
        /// the dialog.
        /// </summary>
        private IButtonGroupPanel BuildButtonsPanel()
        {
            var theme = this.themeProvider.Theme;
            IButtonGroupPanel buttonGroup = this.texoFactory.CreateButtonGroupPanel();
            this.updateButton = this.CreateButton(theme, "Update");
            this.updateButton.WhenClicked(this.OnUpdateButtonClicked);
            buttonGroup.AddElement(this.updateButton);
            return buttonGroup;
        }
    }
}
