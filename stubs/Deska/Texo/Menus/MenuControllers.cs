// Stand-in for the missing Deska framework: the services that turn menu structures into live menus.
using System;
using System.Collections.Generic;

namespace Deska.Texo.Menus
{
    public interface IApplicationMenuController
    {
        void RegisterMenuStructure(MenuGroup menuGroup);

        MenuListBuilder GetMenuListItemBuilder(string tag);

        void UpdateMenu(string tag);

        void ClearMenuItemList(string tag);

        void EnableMenuItem(string tag);

        void DisableMenuItem(string tag);
    }

    public interface IApplicationMenuEditor
    {
        void PerformInitialMenuEditing(IApplicationMenuController menuController);
    }

    public interface IContextMenuController
    {
        Action AfterCommandExecutionAction { get; set; }

        void RegisterMenuStructure(MenuList menuList);

        void EnableMenuItem(string tag);

        void DisableMenuItem(string tag);

        void RemoveMenuGroup(string tag);

        void AddMenuGroup(string tag, string afterTag, IEnumerable<MenuItem> items);
    }
}
