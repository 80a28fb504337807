// Stand-in for the missing Deska framework: fluent builders of menu groups, menu lists and menu items.
namespace Deska.Texo.Menus
{
    public class MenuGroupBuilder
    {
        private readonly MenuListBuilder parent;
        private readonly string toggleCommand;
        private readonly MenuGroup menuGroup;

        public MenuGroupBuilder(string toggleCommand)
            : this(null, toggleCommand)
        {
        }

        public MenuGroupBuilder(MenuListBuilder parent, string toggleCommand)
            : this(parent, toggleCommand, new MenuGroup())
        {
        }

        public MenuGroupBuilder(MenuListBuilder parent, string toggleCommand, MenuGroup menuGroup)
        {
            this.parent = parent;
            this.toggleCommand = toggleCommand;
            this.menuGroup = menuGroup;
        }

        public MenuGroup MenuGroup
        {
            get { return this.menuGroup; }
        }

        // The first menu list of the group: the items of a context menu.
        public MenuList ContextMenuItemsList
        {
            get
            {
                foreach (MenuElement element in this.menuGroup.Elements)
                {
                    if (element is MenuList)
                    {
                        return (MenuList)element;
                    }
                }

                return null;
            }
        }

        public MenuListBuilder Menu(string title)
        {
            MenuList menuList = new MenuList();
            menuList.Title = title;
            this.menuGroup.Elements.Add(menuList);
            return new MenuListBuilder(this, this.toggleCommand, menuList);
        }

        public MenuItemBuilder Item(string title, string command)
        {
            MenuItem item = new MenuItem();
            item.Title = title;
            item.Command = command;
            this.menuGroup.Elements.Add(item);
            return new MenuItemBuilder(this, item);
        }

        // An item that runs a (multi-line) script instead of a single command.
        public MenuItemBuilder ItemWithScript(string title, string script)
        {
            MenuItemBuilder builder = this.Item(title, script);
            builder.MenuItem.IsScript = true;
            return builder;
        }

        public MenuItemBuilder Switch(string title, string settingName)
        {
            MenuItemBuilder builder = this.Item(title, this.toggleCommand + " name=" + settingName);
            builder.MenuItem.SettingName = settingName;
            builder.MenuItem.ToggleCommand = this.toggleCommand;
            return builder;
        }

        public MenuGroupBuilder Tag(string tag)
        {
            this.menuGroup.Tag = tag;
            return this;
        }

        public MenuListBuilder ToMenuList()
        {
            return this.parent;
        }
    }

    public class MenuListBuilder
    {
        private readonly MenuGroupBuilder parent;
        private readonly string toggleCommand;
        private readonly MenuList menuList;

        public MenuListBuilder(MenuGroupBuilder parent, string toggleCommand, MenuList menuList)
        {
            this.parent = parent;
            this.toggleCommand = toggleCommand;
            this.menuList = menuList;
        }

        public MenuList MenuList
        {
            get { return this.menuList; }
        }

        public MenuGroupBuilder Group()
        {
            MenuGroup group = new MenuGroup();
            this.menuList.Groups.Add(group);
            return new MenuGroupBuilder(this, this.toggleCommand, group);
        }

        public MenuListBuilder Tag(string tag)
        {
            this.menuList.Tag = tag;
            return this;
        }

        public MenuListBuilder Icon(string icon)
        {
            this.menuList.Icon = icon;
            return this;
        }

        public MenuListBuilder Description(string description)
        {
            this.menuList.Description = description;
            return this;
        }

        public MenuListBuilder Disabled()
        {
            this.menuList.IsEnabled = false;
            return this;
        }

        public MenuGroupBuilder ToParentGroup()
        {
            return this.parent;
        }
    }

    public class MenuItemBuilder
    {
        private readonly MenuGroupBuilder parent;
        private readonly MenuItem menuItem;

        public MenuItemBuilder(MenuGroupBuilder parent, MenuItem menuItem)
        {
            this.parent = parent;
            this.menuItem = menuItem;
        }

        public MenuItem MenuItem
        {
            get { return this.menuItem; }
        }

        public MenuItemBuilder Icon(string icon)
        {
            this.menuItem.Icon = icon;
            return this;
        }

        public MenuItemBuilder Description(string description)
        {
            this.menuItem.Description = description;
            return this;
        }

        public MenuItemBuilder Tag(string tag)
        {
            this.menuItem.Tag = tag;
            return this;
        }

        public MenuItemBuilder Disabled()
        {
            this.menuItem.IsEnabled = false;
            return this;
        }

        public MenuItemBuilder Silent()
        {
            this.menuItem.IsSilent = true;
            return this;
        }

        public MenuGroupBuilder ToGroup()
        {
            return this.parent;
        }
    }
}
