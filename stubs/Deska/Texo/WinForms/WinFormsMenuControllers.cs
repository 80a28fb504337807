// Stand-in for the missing Deska framework: builds WinForms menus from menu structures; an item runs its command.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Brejc.Common.Props;
using Deska.Scripting;
using Deska.Texo.Menus;
using MenuItem = Deska.Texo.Menus.MenuItem;

namespace Deska.Texo.WinForms
{
    public abstract class WinFormsMenuControllerBase
    {
        private readonly IScriptExecutor scriptExecutor;
        private readonly Dictionary<ToolStripItem, MenuGroup> groupsOfItems = new Dictionary<ToolStripItem, MenuGroup>();

        protected WinFormsMenuControllerBase(IScriptExecutor scriptExecutor)
        {
            this.scriptExecutor = scriptExecutor;
        }

        public Action AfterCommandExecutionAction { get; set; }

        // Adds the groups to the item list, with separators between the groups.
        protected void AddGroups(ToolStripItemCollection items, IEnumerable<MenuGroup> groups)
        {
            foreach (MenuGroup group in groups)
            {
                this.AddGroup(items, group, items.Count);
            }
        }

        protected void AddGroup(ToolStripItemCollection items, MenuGroup group, int index)
        {
            List<ToolStripItem> created = new List<ToolStripItem>();
            if (index > 0 && group.Elements.Count > 0)
            {
                created.Add(new ToolStripSeparator());
            }

            foreach (MenuElement element in group.Elements)
            {
                created.Add(this.CreateItem(element, group));
            }

            foreach (ToolStripItem item in created)
            {
                this.groupsOfItems[item] = group;
                items.Insert(index++, item);
            }
        }

        protected ToolStripMenuItem CreateItem(MenuElement element, MenuGroup group)
        {
            ToolStripMenuItem menuItem = new ToolStripMenuItem(element.Title ?? string.Empty);
            menuItem.Tag = element;
            menuItem.Enabled = element.IsEnabled;
            menuItem.ToolTipText = element.Description;
            menuItem.Image = WinFormsIcons.Load(element.Icon);
            MenuList menuList = element as MenuList;
            if (menuList != null)
            {
                this.AddGroups(menuItem.DropDownItems, menuList.Groups);
            }
            else
            {
                MenuItem item = (MenuItem)element;
                menuItem.Click += (sender, e) => this.ExecuteItem(item);
            }

            return menuItem;
        }

        protected void ExecuteItem(MenuItem item)
        {
            if (item.IsScript)
            {
                this.scriptExecutor.ExecuteScript(new StringScript(item.Command));
            }
            else
            {
                this.scriptExecutor.ExecuteCommand(item.Command, item.IsSilent ? CommandExecutionFlags.SilentExecutionMode : CommandExecutionFlags.Default);
            }

            if (this.AfterCommandExecutionAction != null)
            {
                this.AfterCommandExecutionAction();
            }
        }

        protected string GroupTagOf(ToolStripItem item)
        {
            MenuGroup group;
            return this.groupsOfItems.TryGetValue(item, out group) ? group.Tag : null;
        }

        protected static IEnumerable<ToolStripMenuItem> AllItems(ToolStripItemCollection items)
        {
            foreach (ToolStripMenuItem item in items.OfType<ToolStripMenuItem>())
            {
                yield return item;
                foreach (ToolStripMenuItem child in AllItems(item.DropDownItems))
                {
                    yield return child;
                }
            }
        }

        protected static ToolStripMenuItem FindItem(ToolStripItemCollection items, string tag)
        {
            return AllItems(items).FirstOrDefault(x => ((MenuElement)x.Tag).Tag == tag);
        }
    }

    public class WinFormsApplicationMenuController : WinFormsMenuControllerBase, IApplicationMenuController
    {
        private readonly MenuStrip menuStrip;
        private readonly IUserSettings userSettings;
        private readonly Dictionary<string, MenuList> menuListsByTag = new Dictionary<string, MenuList>();

        public WinFormsApplicationMenuController(MenuStrip menuStrip, IScriptExecutor scriptExecutor, IUserSettings userSettings)
            : base(scriptExecutor)
        {
            this.menuStrip = menuStrip;
            this.userSettings = userSettings;
            menuStrip.MenuActivate += (sender, e) => this.RefreshSwitches();
        }

        public void RegisterMenuStructure(MenuGroup menuGroup)
        {
            this.CollectTaggedLists(menuGroup);
            foreach (MenuElement element in menuGroup.Elements)
            {
                this.menuStrip.Items.Add(this.CreateItem(element, menuGroup));
            }
        }

        public MenuListBuilder GetMenuListItemBuilder(string tag)
        {
            return new MenuListBuilder(null, "toggle-setting", this.menuListsByTag[tag]);
        }

        // Rebuilds the items of the tagged menu list from its (edited) structure.
        public void UpdateMenu(string tag)
        {
            ToolStripMenuItem item = FindItem(this.menuStrip.Items, tag);
            item.DropDownItems.Clear();
            this.AddGroups(item.DropDownItems, this.menuListsByTag[tag].Groups);
        }

        public void ClearMenuItemList(string tag)
        {
            this.menuListsByTag[tag].Groups.Clear();
            FindItem(this.menuStrip.Items, tag).DropDownItems.Clear();
        }

        public void EnableMenuItem(string tag)
        {
            this.SetEnabled(tag, true);
        }

        public void DisableMenuItem(string tag)
        {
            this.SetEnabled(tag, false);
        }

        private void SetEnabled(string tag, bool enabled)
        {
            ToolStripMenuItem item = FindItem(this.menuStrip.Items, tag);
            ((MenuElement)item.Tag).IsEnabled = enabled;
            item.Enabled = enabled;
        }

        private void CollectTaggedLists(MenuGroup group)
        {
            foreach (MenuList menuList in group.Elements.OfType<MenuList>())
            {
                if (menuList.Tag != null)
                {
                    this.menuListsByTag[menuList.Tag] = menuList;
                }

                foreach (MenuGroup child in menuList.Groups)
                {
                    this.CollectTaggedLists(child);
                }
            }
        }

        // Switch items show the current value of their setting.
        private void RefreshSwitches()
        {
            foreach (ToolStripMenuItem item in AllItems(this.menuStrip.Items))
            {
                MenuItem menuItem = item.Tag as MenuItem;
                if (menuItem != null && menuItem.SettingName != null)
                {
                    object value = this.userSettings.GetValue(menuItem.SettingName);
                    item.Checked = value is bool && (bool)value;
                }
            }
        }
    }

    public class WinFormsContextMenuController : WinFormsMenuControllerBase, IContextMenuController
    {
        private readonly ContextMenuStrip contextMenu;

        public WinFormsContextMenuController(ContextMenuStrip contextMenu, IScriptExecutor scriptExecutor)
            : base(scriptExecutor)
        {
            this.contextMenu = contextMenu;
        }

        public void RegisterMenuStructure(MenuList menuList)
        {
            this.AddGroups(this.contextMenu.Items, menuList.Groups);
        }

        public void EnableMenuItem(string tag)
        {
            FindItem(this.contextMenu.Items, tag).Enabled = true;
        }

        public void DisableMenuItem(string tag)
        {
            FindItem(this.contextMenu.Items, tag).Enabled = false;
        }

        public void RemoveMenuGroup(string tag)
        {
            foreach (ToolStripItem item in this.contextMenu.Items.Cast<ToolStripItem>().ToList())
            {
                if (this.GroupTagOf(item) == tag)
                {
                    this.contextMenu.Items.Remove(item);
                }
            }
        }

        public void AddMenuGroup(string tag, string afterTag, IEnumerable<MenuItem> items)
        {
            MenuGroup group = new MenuGroup();
            group.Tag = tag;
            foreach (MenuItem item in items)
            {
                group.Elements.Add(item);
            }

            int index = this.contextMenu.Items.Count;
            for (int i = 0; i < this.contextMenu.Items.Count; i++)
            {
                if (this.GroupTagOf(this.contextMenu.Items[i]) == afterTag)
                {
                    index = i + 1;
                }
            }

            this.AddGroup(this.contextMenu.Items, group, index);
        }
    }
}
