// The console has no desktop (docked panels, status strip, menu): a desktop that does nothing.
using System.Windows.Forms;
using Brejc.Common.Props;
using Deska.Mvp;
using Deska.Texo;
using Maperitive.Gui.Services;

namespace Maperitive.Console.DummyImplementations
{
    /// <summary>
    /// Every property and CreateDockablePanel return null, so code that dereferences MainForm, a
    /// strip or a created panel would get a NullReferenceException.
    /// </summary>
    public class DummyMaperitiveDesktop : IMaperitiveDesktop
    {
        public Form MainForm
        {
            get { return null; }
        }

        public ITexoMenuStrip ApplicationMenu
        {
            get { return null; }
        }

        public ITexoStatusStrip StatusStrip
        {
            get { return null; }
        }

        public ITexoPanel NoticeboardPanel
        {
            get { return null; }
        }

        public IDockablePanel CreateDockablePanel(DockablePanelPlacement placement, string tabName, string title)
        {
            return null;
        }

        public void ActivateMapPanel()
        {
        }

        /// <summary>
        /// Settings are neither read nor written: nothing is added to the schema builder and the
        /// settings object is left untouched.
        /// </summary>
        public void ConsumeSettings(PropertiesSchemaBuilder schemaBuilder, IUserSettings settings)
        {
        }

        public void PersistSettings(IUserSettings settings)
        {
        }
    }
}
