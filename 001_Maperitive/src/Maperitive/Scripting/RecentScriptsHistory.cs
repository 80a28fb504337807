/*
 * Keeps a most-recent-first list of at most ten script paths, saves it in user settings under one
 * key, and mirrors it into the "RecentScripts" application menu. The list is loaded only when
 * PerformInitialMenuEditing supplies the menu controller. Until that call, Items returns null and
 * Record cannot work, because both items and menuController are still unset. Each menu entry runs
 * "run-script" with the quoted path.
 */
namespace Maperitive.Scripting
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using Brejc.Common.Props;
    using Deska.Texo.Menus;
    using log4net;

    public class RecentScriptsHistory : IRecentScriptsHistory, IApplicationMenuEditor
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(RecentScriptsHistory));

        # region Private fields

        private List<string> items;
        private IUserSettings userSettings;
        private IApplicationMenuController menuController;

        #endregion

        public const string SettingScriptsHistory = "gui.history.recentscripts";

        #region Constructor

        public RecentScriptsHistory(IUserSettings userSettings)
        {
            this.userSettings = userSettings;
        }

        #endregion

        #region IRecentItemsHistory Members

        public IList<string> Items
        {
            get { return this.items; }
        }

        /// <summary>
        /// Moves an existing path to the front instead of adding a duplicate, so recording b into
        /// [a, b, c] gives [b, a, c]. It then trims the list, saves all of it and rebuilds the
        /// menu.
        /// </summary>
        public void Record(string item)
        {
            if (this.items.Contains(item))
            {
                this.items.Remove(item);
            }
            this.items.Insert(0, item);
            if (this.items.Count > 10)
            {
                // After the insert there are at most eleven entries, so this drops only the oldest
                // one, e.g. RemoveRange(10, 1).
                this.items.RemoveRange(10, this.items.Count - 10);
            }
            this.userSettings.SetValue(SettingScriptsHistory, this.items);
            this.UpdateMenus();
        }

        #endregion

        #region IApplicationMenuEditor Members

        public void PerformInitialMenuEditing(IApplicationMenuController menuController)
        {
            this.menuController = menuController;
            this.InitializeItems();
        }

        #endregion

        #region Private methods

        private void InitializeItems()
        {
            // The List constructor copies the stored sequence, so later edits to items work on
            // this class's own list.
            this.items = new List<string>(
                    this.userSettings.Get<IEnumerable<string>>(RecentScriptsHistory.SettingScriptsHistory));
            this.UpdateMenus();
        }

        private void UpdateMenus()
        {
            // Clearing first makes each rebuild replace the earlier entries rather than append to
            // them.
            this.menuController.ClearMenuItemList("RecentScripts");

            if (this.items.Count > 0)
            {
                if (log.IsDebugEnabled)
                {
                    log.DebugFormat("UpdateMenus ({0} items)", this.items.Count);
                }

                // The menu item is enabled only when there is something to list; the else branch
                // disables it.
                this.menuController.EnableMenuItem("RecentScripts");

                this.FillRecentScriptsItems();
            }
            else
            {
                if (log.IsDebugEnabled)
                {
                    log.DebugFormat("UpdateMenus (no items, disabling the menu item)", this.items.Count);
                }

                // If no recent items anymore - disable the menu item.
                this.menuController.DisableMenuItem("RecentScripts");
            }
        }

        private void FillRecentScriptsItems()
        {
            MenuGroupBuilder builder = this.menuController.GetMenuListItemBuilder("RecentScripts").Group();
            for (int i = 0; i < this.items.Count; i++)
            {
                string fullFileName = this.items[i];
                // Labels are numbered from 1 in list order, so the newest script is shown as "1
                // path".
                string text = String.Format(CultureInfo.InvariantCulture, "{0} {1}", i + 1, fullFileName);
                // The path is quoted so a path containing spaces reaches run-script as a single
                // argument.
                string command = String.Format(CultureInfo.InvariantCulture, "{0} \"{1}\"",
                    "run-script", fullFileName);
                builder.Item(text, command);

                if (log.IsDebugEnabled)
                {
                    log.DebugFormat("Added recent script '{0}'", text);
                }
            }

            // Called once after all entries are added, so the menu is refreshed with the complete
            // list.
            this.menuController.UpdateMenu("RecentScripts");
        }

        #endregion
    }
}
