// Stand-in for the missing Deska framework: creates Texo widgets as WinForms controls and lays them out in panels.
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Brejc.Common.Props;
using Brejc.Common.Resources;
using Deska.Scripting;
using Deska.Texo.Menus;

namespace Deska.Texo.WinForms
{
    public class WinFormsTexoLayout : ITexoLayout
    {
        private readonly Control container;

        public WinFormsTexoLayout(Control container)
        {
            this.container = container;
        }

        // Stacks the elements in the given order: those before the (first) fluid element at the top, the fluid one
        // filling the rest, those after it (or set to dock at the bottom) at the bottom.
        public void VerticalPanels(params ITexoGuiElement[] elements)
        {
            List<Control> tops = new List<Control>();
            List<Control> bottoms = new List<Control>();
            Control fill = null;
            foreach (WinFormsTexoGuiElementBase element in elements.Cast<WinFormsTexoGuiElementBase>())
            {
                if (fill == null && element.IsFluid && element.DockMode != DockMode.Bottom)
                {
                    fill = element.Control;
                    fill.Dock = DockStyle.Fill;
                }
                else if (fill == null && element.DockMode != DockMode.Bottom)
                {
                    element.Control.Dock = DockStyle.Top;
                    tops.Add(element.Control);
                }
                else
                {
                    element.Control.Dock = DockStyle.Bottom;
                    bottoms.Add(element.Control);
                }
            }

            bottoms.Reverse();
            List<Control> dockingOrder = tops.Concat(bottoms).ToList();
            if (fill != null)
            {
                dockingOrder.Add(fill);
            }

            // WinForms docks the control at the back first, so each next control goes to the front.
            this.container.SuspendLayout();
            foreach (Control control in dockingOrder)
            {
                this.container.Controls.Add(control);
                control.BringToFront();
            }

            this.container.ResumeLayout();
        }

        public void Fill(ITexoGuiElement element)
        {
            Control control = ((WinFormsTexoGuiElementBase)element).Control;
            control.Dock = DockStyle.Fill;
            this.container.Controls.Add(control);
            control.BringToFront();
        }
    }

    public class WinFormsTexoFactoryOfFactories : ITexoFactoryOfFactories
    {
        private readonly ITexoFactory factory;

        public WinFormsTexoFactoryOfFactories(ITexoFactory factory)
        {
            this.factory = factory;
        }

        public ITexoFactory GetFactory()
        {
            return this.factory;
        }

        public ITexoLayout GetTexoLayout(ITexoPanel panel)
        {
            return new WinFormsTexoLayout(((WinFormsTexoGuiElementBase)panel).Control);
        }
    }

    public class WinFormsTexoFactory : ITexoFactory
    {
        private readonly ITextDictionary textDictionary;

        public WinFormsTexoFactory(ITextDictionary textDictionary)
        {
            this.textDictionary = textDictionary;
        }

        public ITexoPanel CreatePanel()
        {
            return new WinFormsPanel(new Panel()) { IsFluid = true };
        }

        public ITexoPanel CreatePanel(Form form)
        {
            Panel panel = new Panel { Dock = DockStyle.Fill };
            form.Controls.Add(panel);
            return new WinFormsPanel(panel);
        }

        public ITexoTabbedPanel CreateTabbedPanel()
        {
            return new WinFormsTabbedPanel { IsFluid = true };
        }

        public IHidablePanel CreateHidablePanel()
        {
            return new WinFormsHidablePanel { IsFluid = true };
        }

        public IButtonGroupPanel CreateButtonGroupPanel()
        {
            return new WinFormsButtonGroupPanel();
        }

        public IButton CreateButton()
        {
            return new WinFormsButton();
        }

        public ILabel CreateLabel()
        {
            return new WinFormsLabel();
        }

        public ITextBox CreateTextBox()
        {
            return new WinFormsTextBox();
        }

        public IToolbox CreateToolbox()
        {
            return new WinFormsToolbox(this.textDictionary);
        }

        public IListBox CreateListBox()
        {
            return new WinFormsListBox { IsFluid = true };
        }

        public IGrid CreateGrid()
        {
            return new WinFormsGrid();
        }

        public ITreeView CreateTreeView()
        {
            return new WinFormsTreeView();
        }

        public IWebBrowser CreateWebBrowser()
        {
            return new WinFormsWebBrowser { IsFluid = true };
        }

        public string ShowChooseFilesDialog(ChooseFilesDialogSettings settings, IWin32Window owner)
        {
            // Commands may ask from a worker thread: the dialog is shown on the owner's GUI thread.
            Control ownerControl = owner as Control;
            if (ownerControl != null && ownerControl.InvokeRequired)
            {
                return (string)ownerControl.Invoke(new System.Func<string>(() => this.ShowChooseFilesDialog(settings, owner)));
            }

            using (OpenFileDialog dialog = new OpenFileDialog())
            {
                dialog.Multiselect = settings.Multiselect;
                dialog.SupportMultiDottedExtensions = settings.SupportMultiDottedExtensions;
                dialog.Title = settings.Title;
                dialog.FileName = settings.FileName;
                dialog.Filter = DialogFilter(settings);
                DialogResult result = dialog.ShowDialog(owner);
                settings.FileName = dialog.FileName;
                settings.FileNames = dialog.FileNames;
                return result.ToString();
            }
        }

        // The dialog's filter: Mono matches the patterns case-sensitively, so each extension is given in lower and upper case.
        public static string DialogFilter(ChooseFilesDialogSettings settings)
        {
            return string.Join("|", settings.Filters.Select(f => f.Key + "|" + string.Join(";", f.Value.SelectMany(Patterns))));
        }

        private static IEnumerable<string> Patterns(string extension)
        {
            if (extension == "*")
            {
                return new[] { "*.*" };
            }

            string pattern = "*." + extension.TrimStart('.', '*');
            return new[] { pattern.ToLowerInvariant(), pattern.ToUpperInvariant() }.Distinct();
        }
    }

    public class WinFormsTexoAutoFactory : ITexoAutoFactory
    {
        private readonly IScriptExecutor scriptExecutor;
        private readonly IUserSettings userSettings;

        public WinFormsTexoAutoFactory(IScriptExecutor scriptExecutor, IUserSettings userSettings)
        {
            this.scriptExecutor = scriptExecutor;
            this.userSettings = userSettings;
        }

        public IApplicationMenuController CreateApplicationMenuController(ITexoMenuStrip menuStrip)
        {
            return new WinFormsApplicationMenuController(((WinFormsMenuStrip)menuStrip).MenuStrip, this.scriptExecutor, this.userSettings);
        }

        public IContextMenuController CreateContextMenuController(object contextMenuElement)
        {
            ContextMenuStrip contextMenu = contextMenuElement as ContextMenuStrip;
            if (contextMenu == null)
            {
                contextMenu = new ContextMenuStrip();
                ((Control)contextMenuElement).ContextMenuStrip = contextMenu;
            }

            return new WinFormsContextMenuController(contextMenu, this.scriptExecutor);
        }
    }
}
