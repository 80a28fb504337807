/*
 * Sets a named user setting from the string value given on the command line. An unknown name is
 * rejected before any change is tried. If the settings store rejects the value with a
 * FormatException or an ArgumentException, it is turned into a command error that names the
 * expected type. The type name comes from the property's type handler when it has one, and
 * otherwise from a fresh instance of the native type.
 */
using System;
using Brejc.Common.Commands;
using Brejc.Common.Props;
using Brejc.Common.Tasks;

namespace Maperitive.Commands
{
    [UserCommand(Alias = CommandAlias, Description = "sets a user setting", HelpLink = "SetSetting")]
    public class SetUserSettingCommand : UserCommandBase
    {
        public const string CommandAlias = "set-setting";
        private readonly IUserSettings userSettings;

        public SetUserSettingCommand(IUserSettings userSettings)
        {
            this.userSettings = userSettings;
        }

        [UserCommandArgument(Description = "setting name")]
        public string Name { get; set; }

        [UserCommandArgument(Description = "setting value")]
        public string Value { get; set; }

        public override void Execute(ITaskExecutionContext context)
        {
            // Checking existence first also lets ThrowException assume GetProperty will find the
            // name.
            if (!this.userSettings.HasProperty(this.Name))
            {
                throw new CommandExecutionException("User setting '{0}' does not exist", this.Name);
            }

            try
            {
                // Conversion of the string to the setting's type happens inside SetValue; both
                // exception types below are treated the same way.
                this.userSettings.SetValue(this.Name, this.Value);
            }
            catch (FormatException)
            {
                this.ThrowException();
            }
            catch (ArgumentException)
            {
                this.ThrowException();
            }
        }

        /// <summary>
        /// Always throws; it only composes the message. The value, setting name and human type name
        /// are reported, for example "Invalid value 'x' for user setting 'n' (T)".
        /// </summary>
        private void ThrowException()
        {
            IProperty property = this.userSettings.GetProperty(this.Name);
            string typeHumanName;
            if (property.Descriptor.HasTypeHandler)
            {
                typeHumanName = property.Descriptor.TypeHandler.TypeHumanName;
            }
            else
            {
                // Without a type handler, the native type must have a parameterless constructor
                // and implement ISelfDescribingType for the cast to succeed.
                typeHumanName = ((ISelfDescribingType)Activator.CreateInstance(property.Descriptor.NativeType)).TypeHumanName;
            }

            throw new CommandExecutionException("Invalid value '{0}' for user setting '{1}' ({2})", this.Value, this.Name, typeHumanName);
        }
    }
}
