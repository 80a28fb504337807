/*
 * Prints each user setting's id, type name, current value and description to the task context,
 * sorted by id. Settings marked with "hidden" metadata are skipped, and an optional filter keeps
 * only those whose id contains it, ignoring case. The type name comes from the setting's type
 * handler when it has one, otherwise from a throwaway instance of its native type.
 */
using System.Collections.Generic;
using System.Linq;
using Brejc.Common.Commands;
using Brejc.Common.Props;
using Brejc.Common.Tasks;

namespace Maperitive.Commands
{
    /// <summary>
    /// List user settings from settings.ini
    /// </summary>
    [UserCommand(Alias = CommandAlias, Description = "lists user settings", HelpLink = "ListSettings")]
    public class ListUserSettingsCommand : UserCommandBase
    {
        public const string CommandAlias = "list-settings";

        private readonly IUserSettings userSettings;

        public ListUserSettingsCommand(IUserSettings userSettings)
        {
            this.userSettings = userSettings;
        }

        /// <summary>
        /// Optional user setting string filter.
        /// </summary>
        [UserCommandArgument(Name = "filter", Description = "user setting name filter", Optional = true)]
        public string Filter { get; set; }

        public override void Execute(ITaskExecutionContext context)
        {
            // The filter is lowercased once here and each id is lowercased below, so matching
            // ignores case; for example filter "Zoom" keeps an id "map.zoomlevel" because "zoom"
            // is a substring of it. A null filter lists every visible setting.
            string lowerCaseFilter = null;
            if (Filter != null)
            {
                lowerCaseFilter = Filter.ToLowerInvariant();
            }
            // Sorted by Id so the output order does not depend on the order the schema lists its
            // properties.
            IPropertyDescriptor[] userSettingDescriptors = userSettings.Schema.ListProperties().OrderBy(d => d.Id).ToArray();
            foreach (IPropertyDescriptor setting in userSettingDescriptors)
            {
                // Skip hidden settings.
                if (setting.HasMetadata("hidden"))
                {
                    continue;
                }
                if (lowerCaseFilter != null)
                {
                    string lowerCaseSettingId = setting.Id.ToLowerInvariant();
                    if (!lowerCaseSettingId.Contains(lowerCaseFilter))
                    {
                        continue;
                    }
                }
                // Write the setting.
                string description = null;
                if (setting.HasMetadata("description"))
                {
                    description = setting["description"];
                }
                string typeDescription;
                if (setting.HasTypeHandler)
                {
                    typeDescription = setting.TypeHandler.TypeHumanName;
                }
                else
                {
                    // The native type must have a public parameterless constructor and implement
                    // ISelfDescribingType, or creation or the cast throws and stops the listing.
                    ISelfDescribingType tempObj = (ISelfDescribingType)System.Activator.CreateInstance(setting.NativeType);
                    typeDescription = tempObj.TypeHumanName;
                }
                // A missing description stays null, which String.Format writes as empty text, so
                // such a line ends with "()".
                context.Write("{0} ({1}) = \"{2}\"   ({3})", setting.Id, typeDescription, userSettings.GetValue(setting.Id), description);
            }
        }
    }
}
