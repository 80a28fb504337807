/*
 * Keeps the list of rendering rulesets the application can switch between, with an optional alias
 * for each, tracks which one is active, and mirrors the list in a menu. The constructor registers
 * five built-in rulesets from the application's Rules folder under their aliases. User rulesets
 * are added later, either directly or from settings in ConsumeSettings, and PersistSettings saves
 * only the non-built-in ones as alias and location pairs. Locations are matched ignoring case,
 * while aliases are exact dictionary keys. Changes rebuild the menu only after
 * PerformInitialMenuEditing has supplied the menu controller.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Linq;
using Brejc.Common;
using Brejc.Common.FileSystem;
using Brejc.Common.Props;
using Brejc.Common.Props.PropertyTypes;
using log4net;
using Maperitive.Services.Watchers;
using Deska.Texo.Menus;
using Karta.RenderingRules;

namespace Maperitive.Services
{
    /// <summary>
    /// Describes one registered ruleset: its location, whether it is built in, and its loaded
    /// rules, which stay null until assigned.
    /// </summary>
    public class RenderingRulesetRegistration
    {
        private bool builtIn;
        private IUpdateWatcherFactory updateWatcherFactory;
        private string location;
        private IRenderingRuleset rules;
        private IUpdateWatcher updateWatcher;

        public RenderingRulesetRegistration(string rulesLocation, bool builtIn)
        {
            // A location is required because the registry identifies rulesets by it.
            if (rulesLocation == null)
            {
                throw new ArgumentNullException("rulesLocation");
            }

            this.location = rulesLocation;
            this.builtIn = builtIn;
        }

        public RenderingRulesetRegistration(string rulesLocation, bool builtIn, IUpdateWatcherFactory updateWatcherFactory)
            : this(rulesLocation, builtIn)
        {
            // Without a factory, no update watcher is ever created for this registration.
            this.updateWatcherFactory = updateWatcherFactory;
        }

        public bool BuiltIn
        {
            get
            {
                return builtIn;
            }
        }

        /// <summary>
        /// True as soon as a non-null ruleset has been assigned through Rules.
        /// </summary>
        public bool AreRulesLoaded
        {
            get
            {
                return rules != null;
            }
        }

        public string Location
        {
            get
            {
                return location;
            }
        }

        public IRenderingRuleset Rules
        {
            get
            {
                return rules;
            }
            set
            {
                rules = value;
                // When a factory is present, every assignment, including null, creates a watcher
                // for the location and the new value and starts it.
                if (updateWatcherFactory != null)
                {
                    updateWatcher = updateWatcherFactory.CreateRenderingRulesFileUpdateWatcher<RenderingRulesFileUpdateWatcher>(location, value);
                    updateWatcher.Start();
                }
            }
        }

        public IUpdateWatcherFactory UpdateWatcherFactory
        {
            get
            {
                return updateWatcherFactory;
            }
            set
            {
                updateWatcherFactory = value;
            }
        }
    }

    public class RenderingRulesetsRegistry : IRenderingRulesetsRegistry, IUserSettingsConsumer, IApplicationMenuEditor
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(RenderingRulesetsRegistry));
        /// <summary>
        /// Registration order sets the indexes used by ActiveRulesetIndex, GetRulesetByIndex and
        /// the menu numbering.
        /// </summary>
        private List<RenderingRulesetRegistration> rulesets = new List<RenderingRulesetRegistration>();
        /// <summary>
        /// Maps each alias to its registration using the default case-sensitive string comparison,
        /// unlike location lookups.
        /// </summary>
        private readonly Dictionary<string, RenderingRulesetRegistration> rulesetsByAlias = new Dictionary<string, RenderingRulesetRegistration>();
        /// <summary>
        /// Starts at 0, which is the first built-in ruleset registered in the constructor.
        /// </summary>
        private int activeRulesetIndex = 0;
        private readonly IApplicationInfo applicationInfo;
        private readonly CommandShellContext commandShellContext;
        /// <summary>
        /// Null until PerformInitialMenuEditing runs. Until then UpdateMenus returns without doing
        /// anything.
        /// </summary>
        private IApplicationMenuController menuController;
        /// <summary>
        /// Null when the shorter constructor is used, so registrations created through it never get
        /// update watchers.
        /// </summary>
        private IUpdateWatcherFactory updateWatcherFactory;

        /// <summary>
        /// Setting key for the stored list of user-registered rulesets.
        /// </summary>
        private const string SettingRegisteredRules = "user.registered-rulesets";

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public RenderingRulesetsRegistry(IApplicationInfo applicationInfo, CommandShellContext commandShellContext)
        {
            this.applicationInfo = applicationInfo;
            this.commandShellContext = commandShellContext;
            // Built-ins are registered here, before any menu controller exists, so no menu is
            // built yet.
            RegisterBuiltInRulesets();
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public RenderingRulesetsRegistry(IApplicationInfo applicationInfo, IUpdateWatcherFactory updateWatcherFactory, CommandShellContext commandShellContext)
        {
            this.applicationInfo = applicationInfo;
            this.updateWatcherFactory = updateWatcherFactory;
            this.commandShellContext = commandShellContext;
            RegisterBuiltInRulesets();
        }

        public RenderingRulesetRegistration ActiveRuleset
        {
            get
            {
                // Throws ArgumentOutOfRangeException if the list has no entry at the active index.
                return this.rulesets[this.activeRulesetIndex];
            }
        }

        public int ActiveRulesetIndex
        {
            get
            {
                return this.activeRulesetIndex;
            }
        }

        public int RulesetCount
        {
            get
            {
                return this.rulesets.Count;
            }
        }

        public IList<RenderingRulesetRegistration> Rulesets
        {
            get
            {
                // Returns the internal list itself, not a copy.
                return this.rulesets;
            }
        }

        public bool IsRulesetRegistered(string rulesetLocation)
        {
            return this.FindRulesetByLocation(rulesetLocation) != null;
        }

        public void ChangeAlias(RenderingRulesetRegistration registration, string newAlias)
        {
            // Built-in registrations keep their alias, and no alias owned by a built-in can be
            // taken over.
            if (registration.BuiltIn)
            {
                throw new ArgumentException("Cannot change the alias for the built-in ruleset");
            }

            if (this.rulesetsByAlias.ContainsKey(newAlias) && this.rulesetsByAlias[newAlias].BuiltIn)
            {
                throw new ArgumentException("Cannot use built-in ruleset aliases");
            }

            // The old alias is dropped first so a registration never holds two aliases. If
            // newAlias belonged to another user ruleset, the indexer below reassigns it and that
            // ruleset is left without an alias.
            string currentAlias = this.FindAlias(registration);
            if (currentAlias != null)
            {
                this.rulesetsByAlias.Remove(currentAlias);
            }

            this.rulesetsByAlias[newAlias] = registration;
            this.UpdateMenus();
        }

        public string FindAlias(RenderingRulesetRegistration registration)
        {
            // Searches the alias map linearly and returns the first alias pointing to the
            // registration, or null.
            foreach (KeyValuePair<string, RenderingRulesetRegistration> pair in this.rulesetsByAlias)
            {
                if (pair.Value == registration)
                {
                    return pair.Key;
                }
            }

            return null;
        }

        public RenderingRulesetRegistration FindRegistration(IRenderingRuleset ruleset)
        {
            if (ruleset == null)
            {
                throw new ArgumentNullException("ruleset");
            }

            // Matches by reference. Registrations whose rules are not loaded have null Rules and
            // never match. Returns null when nothing matches.
            return this.rulesets.Where(rule => rule.Rules == ruleset).FirstOrDefault();
        }

        public RenderingRulesetRegistration GetRulesetByAlias(string alias)
        {
            if (log.IsDebugEnabled)
            {
                log.DebugFormat("GetRulesetByAlias (alias='{0}')", alias);
            }

            // The dictionary indexer throws KeyNotFoundException for an unknown alias, so
            // HasRulesetWithAlias can be used to check first.
            return this.rulesetsByAlias[alias];
        }

        public RenderingRulesetRegistration GetRulesetByIndex(int index)
        {
            // Throws ArgumentOutOfRangeException for an index outside the list.
            return this.rulesets[index];
        }

        public RenderingRulesetRegistration GetRulesetByLocation(string location)
        {
            RenderingRulesetRegistration registration = this.FindRulesetByLocation(location);
            if (registration == null)
            {
                throw new KeyNotFoundException(String.Format(CultureInfo.InvariantCulture, "Ruleset with location '{0}' is not registered", location));
            }

            return registration;
        }

        public bool HasRulesetWithAlias(string alias)
        {
            return this.rulesetsByAlias.ContainsKey(alias);
        }

        public IList<RenderingRulesetInfo> ListRulesets(bool excludeBuiltIn)
        {
            List<RenderingRulesetInfo> result = new List<RenderingRulesetInfo>();
            foreach (RenderingRulesetRegistration rulesRegistration in this.rulesets)
            {
                // With excludeBuiltIn set, only user rulesets are listed, which is what
                // PersistSettings relies on.
                if (rulesRegistration.BuiltIn && excludeBuiltIn)
                    continue;

                RenderingRulesetInfo rulesInfo = new RenderingRulesetInfo();
                rulesInfo.Location = rulesRegistration.Location;

                // note: a possible alias pointing to that ruleset
                string alias = this.rulesetsByAlias.
                    Where(rule => rule.Value == rulesRegistration).
                    Select(rule => rule.Key).
                    FirstOrDefault();

                // Alias stays unset when no alias points to this registration.
                if (alias != null)
                {
                    rulesInfo.Alias = alias;
                }
                result.Add(rulesInfo);
            }
            return result;
        }

        public RenderingRulesetRegistration RegisterRuleset(string location)
        {
            // Locations compare ignoring case, so the same path written in a different case counts
            // as already registered.
            if (this.IsRulesetRegistered(location))
            {
                throw new ArgumentException("Ruleset already registered");
            }

            // User rulesets are never built in and receive the registry's watcher factory, which
            // may be null.
            RenderingRulesetRegistration registration = new RenderingRulesetRegistration(location, false, this.updateWatcherFactory);
            this.rulesets.Add(registration);

            this.UpdateMenus();

            return registration;
        }

        public RenderingRulesetRegistration RegisterRuleset(string location, string alias)
        {
            // Checked before registering, so a rejected alias leaves the list unchanged. A
            // duplicate location then throws from the inner RegisterRuleset before any alias is
            // written.
            if (this.rulesetsByAlias.ContainsKey(alias) && this.rulesetsByAlias[alias].BuiltIn)
            {
                throw new ArgumentException("Cannot use built-in ruleset aliases");
            }

            RenderingRulesetRegistration registration = this.RegisterRuleset(location);
            // An alias already used by another user ruleset moves to this one, leaving the other
            // without an alias.
            this.rulesetsByAlias[alias] = registration;

            this.UpdateMenus();

            return registration;
        }

        public void RegisterBuiltInRules(RenderingRulesetRegistration registration, string alias)
        {
            // Only the location is checked. The alias is written unconditionally and replaces any
            // earlier owner.
            if (this.IsRulesetRegistered(registration.Location))
            {
                throw new ArgumentException("There already exists a ruleset with the same location");
            }

            this.rulesets.Add(registration);
            this.rulesetsByAlias[alias] = registration;

            this.UpdateMenus();
        }

        public void RemoveRuleset(RenderingRulesetRegistration registration)
        {
            string alias = this.FindAlias(registration);
            if (alias != null)
            {
                this.rulesetsByAlias.Remove(alias);
            }

            // The index is taken before removal so the active index can be shifted. Example: with
            // active index 3, removing index 1 makes it 2, removing index 3 resets it to 0, and
            // removing index 5 leaves it at 3. A registration not in the list gives -1 and changes
            // nothing.
            int index = this.rulesets.IndexOf(registration);
            this.rulesets.Remove(registration);
            if (index >= 0 && index <= this.activeRulesetIndex)
            {
                this.activeRulesetIndex = index < this.activeRulesetIndex ? this.activeRulesetIndex - 1 : 0;
            }

            this.UpdateMenus();
        }

        public void SetActiveRulesetByLocation(string location)
        {
            for (int i = 0; i < this.rulesets.Count; i++)
            {
                // The first location that matches ignoring case becomes active. If none matches,
                // the active index and menus stay as they were.
                if (String.Compare(location, this.rulesets[i].Location, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    this.activeRulesetIndex = i;
                    this.UpdateMenus();
                    break;
                }
            }
        }

        /// <summary>
        /// Initializes persistable properties.
        /// </summary>
        public void ConsumeSettings(PropertiesSchemaBuilder schemaBuilder, IUserSettings settings)
        {
            // alias, location
            schemaBuilder.AddOfType<StringListTypeHandler>(SettingRegisteredRules, new string[] { }).Hidden.Finish();
            // The hidden property is added to the schema, with an empty list as its default,
            // before it is read. Each stored record holds the alias and then the location, the
            // same order PersistSettings writes them.
            foreach (string record in settings.Get<IEnumerable<string>>(SettingRegisteredRules))
            {
                BinaryStringEncoding encoding = new BinaryStringEncoding(record);
                string alias = encoding.ReadString();
                string location = encoding.ReadString();

                // A null or empty alias means the ruleset was saved without one. A location that
                // is already registered makes RegisterRuleset throw.
                if (String.IsNullOrEmpty(alias))
                {
                    this.RegisterRuleset(location);
                }
                else
                {
                    this.RegisterRuleset(location, alias);
                }
            }
        }

        public void PersistSettings(IUserSettings settings)
        {
			var propertyValueBuilder = new List<string>();

			// Built-ins are skipped because the constructor registers them again on every start.
			foreach (var registeredRules in this.ListRulesets(true))
            {
                BinaryStringEncoding encoding = new BinaryStringEncoding();
                // Alias may be null for rulesets without one. It is written before the location to
                // match the read order in ConsumeSettings.
                encoding.Write(registeredRules.Alias);
                encoding.Write(registeredRules.Location);
                string propValue = encoding.ToString();

	            propertyValueBuilder.Add(propValue);
            }

			// Replaces the whole stored list with the current user rulesets.
			settings.SetValue(SettingRegisteredRules, propertyValueBuilder);
        }

        public void PerformInitialMenuEditing(IApplicationMenuController menuController)
        {
            if (log.IsDebugEnabled)
            {
                log.Debug("PerformInitialMenuEditing");
            }
            
            this.menuController = menuController;
            this.UpdateMenus();
        }

        private RenderingRulesetRegistration FindRulesetByLocation(string location)
        {
            // Uses an ordinal, case-insensitive match and returns null when no registration has
            // the location.
            return this.rulesets.Find(x =>  String.Compare(x.Location, location, StringComparison.OrdinalIgnoreCase) == 0);
        }

        private void RegisterBuiltInRuleset(string rulesetFileName, string alias)
        {
            // Built-in rulesets live in the Rules subfolder of the application directory.
            string location = this.applicationInfo.GetAppDirectoryPath(Path.Combine("Rules", rulesetFileName));

            if (log.IsDebugEnabled)
            {
                log.DebugFormat("RegisterBuiltInRuleset (file='{0}', alias='{1}')", location, alias);
            }

            RenderingRulesetRegistration registration = new RenderingRulesetRegistration(location, true, this.updateWatcherFactory);
            this.RegisterBuiltInRules(registration, alias);

            if (log.IsDebugEnabled)
            {
                log.DebugFormat("RegisterBuiltInRuleset (file='{0}', alias='{1}') finished", location, alias);
            }
        }

        private void RegisterBuiltInRulesets()
        {
            // Registration order fixes their indexes, so Default.mrules at index 0 is the initial
            // active ruleset.
            this.RegisterBuiltInRuleset("Default.mrules", "default");
            this.RegisterBuiltInRuleset("Wireframe.mrules", "wireframe");
            this.RegisterBuiltInRuleset("GoogleMaps.mrules", "googlemaps");
            this.RegisterBuiltInRuleset("Hiking.mrules", "hiking");
            this.RegisterBuiltInRuleset("urbanight.mrules", "urbanight");
        }

        private void UpdateMenus()
        {
            if (this.menuController == null)
            {
                return;
            }

            // The menu list is cleared and refilled in full on each call, in registration order.
            this.menuController.ClearMenuItemList("SwichToRules");
            var builder = this.menuController.GetMenuListItemBuilder("SwichToRules").Group();
            IList<RenderingRulesetInfo> rulesList = this.ListRulesets(false);
            for (int i = 0; i < rulesList.Count; i++)
            {
                RenderingRulesetInfo rulesInfo = rulesList[i];
                string text;
                string commandLine;
                // Example: a third entry with alias googlemaps is shown as "3 googlemaps" and runs
                // use-ruleset alias="googlemaps", followed by apply-ruleset on the next line.
                if (rulesInfo.HasAlias)
                {
                    text = String.Format(CultureInfo.InvariantCulture, "{0} {1}", i + 1, rulesInfo.Alias);
                    commandLine = String.Format(CultureInfo.InvariantCulture, "{0} alias=\"{1}\"{2}{3}", "use-ruleset", rulesInfo.Alias, Environment.NewLine, "apply-ruleset");
                }
                else
                {
                    // Rulesets without an alias are shown by their stored location, but the script
                    // uses the full path from the command shell context.
                    string path = this.commandShellContext.ConvertToFullPath(rulesInfo.Location);
                    text = String.Format(CultureInfo.InvariantCulture, "{0} {1}", i + 1, rulesInfo.Location);
                    commandLine = String.Format(CultureInfo.InvariantCulture, "{0} location=\"{1}\"{2}{3}", "use-ruleset", path, Environment.NewLine, "apply-ruleset");
                }
                builder.ItemWithScript(text, commandLine);
            }

            this.menuController.UpdateMenu("SwichToRules");
        }
    }
}
