// Stand-in for the missing Deska framework: the factories that create Texo widgets and lay them out.
using System.Windows.Forms;
using Deska.Texo.Menus;

namespace Deska.Texo
{
    public interface ITexoFactory
    {
        ITexoPanel CreatePanel();

        ITexoPanel CreatePanel(Form form);

        ITexoTabbedPanel CreateTabbedPanel();

        IHidablePanel CreateHidablePanel();

        IButtonGroupPanel CreateButtonGroupPanel();

        IButton CreateButton();

        ILabel CreateLabel();

        ITextBox CreateTextBox();

        IToolbox CreateToolbox();

        IListBox CreateListBox();

        IGrid CreateGrid();

        ITreeView CreateTreeView();

        IWebBrowser CreateWebBrowser();

        string ShowChooseFilesDialog(ChooseFilesDialogSettings settings, IWin32Window owner);
    }

    public interface ITexoLayout
    {
        void VerticalPanels(params ITexoGuiElement[] elements);

        void Fill(ITexoGuiElement element);
    }

    public interface ITexoFactoryOfFactories
    {
        ITexoFactory GetFactory();

        ITexoLayout GetTexoLayout(ITexoPanel panel);
    }

    public interface ITexoAutoFactory
    {
        IApplicationMenuController CreateApplicationMenuController(ITexoMenuStrip menuStrip);

        IContextMenuController CreateContextMenuController(object contextMenuElement);
    }
}
