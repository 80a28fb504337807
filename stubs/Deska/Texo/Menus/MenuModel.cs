// Stand-in for the missing Deska framework: the menu structure (groups of items and sub-menus) that menu builders produce.
using System.Collections.Generic;

namespace Deska.Texo.Menus
{
    public abstract class MenuElement
    {
        protected MenuElement()
        {
            this.IsEnabled = true;
        }

        public string Title { get; set; }

        public string Tag { get; set; }

        public string Icon { get; set; }

        public string Description { get; set; }

        public bool IsEnabled { get; set; }
    }

    public class MenuItem : MenuElement
    {
        public string Command { get; set; }

        // The name of the boolean setting a switch item toggles; null for a plain item.
        public string SettingName { get; set; }

        public string ToggleCommand { get; set; }

        public bool IsSilent { get; set; }

        public bool IsScript { get; set; }
    }

    public class MenuList : MenuElement
    {
        private readonly List<MenuGroup> groups = new List<MenuGroup>();

        public IList<MenuGroup> Groups
        {
            get { return this.groups; }
        }
    }

    public class MenuGroup
    {
        private readonly List<MenuElement> elements = new List<MenuElement>();

        public string Tag { get; set; }

        public IList<MenuElement> Elements
        {
            get { return this.elements; }
        }
    }
}
