// Stand-in for the missing Brejc.Common library: command metadata read from the command attributes.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;

namespace Brejc.Common.Commands
{
    public interface ICommandInfo
    {
        string[] Aliases { get; }

        string Description { get; }

        string HelpLink { get; }

        bool Hidden { get; }

        IList<ICommandArgumentInfo> Arguments { get; }

        IEnumerable<ICommandArgumentInfo> VisibleArguments { get; }

        void AssignArgumentValuesToCommand(IUserCommand command, IDictionary<string, object> argumentValues);
    }

    public interface ICommandArgumentInfo
    {
        string ArgumentName { get; }

        string Alias { get; }

        string Description { get; }

        bool IsOptional { get; }

        bool IsAnonymous { get; }

        bool IsDefault { get; }

        bool IsHidden { get; }

        bool IsRequired { get; }

        Type ArgumentType { get; }

        Type ParameterType { get; }
    }

    public class CommandInfo : ICommandInfo
    {
        private readonly UserCommandAttribute commandAttribute;
        private readonly List<ICommandArgumentInfo> arguments = new List<ICommandArgumentInfo>();

        public CommandInfo(Type commandType)
        {
            this.commandAttribute = (UserCommandAttribute)commandType.GetCustomAttributes(typeof(UserCommandAttribute), false).FirstOrDefault()
                ?? new UserCommandAttribute();
            foreach (PropertyInfo property in commandType.GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                var attr = (UserCommandArgumentAttribute)Attribute.GetCustomAttribute(property, typeof(UserCommandArgumentAttribute), true);
                if (attr != null && property.CanWrite)
                {
                    this.arguments.Add(new CommandArgumentInfo(property, attr));
                }
            }
        }

        public string[] Aliases
        {
            get { return this.commandAttribute.Aliases; }
        }

        public string Description
        {
            get { return this.commandAttribute.Description; }
        }

        public string HelpLink
        {
            get { return this.commandAttribute.HelpLink; }
        }

        public bool Hidden
        {
            get { return this.commandAttribute.Hidden; }
        }

        public IList<ICommandArgumentInfo> Arguments
        {
            get { return this.arguments; }
        }

        public IEnumerable<ICommandArgumentInfo> VisibleArguments
        {
            get { return this.arguments.Where(a => !a.IsHidden); }
        }

        public void AssignArgumentValuesToCommand(IUserCommand command, IDictionary<string, object> argumentValues)
        {
            foreach (CommandArgumentInfo argument in this.arguments)
            {
                object value;
                if (argumentValues.TryGetValue(argument.ArgumentName, out value))
                {
                    argument.Property.SetValue(command, value, null);
                }
            }
        }

        public override string ToString()
        {
            return this.Aliases.Length > 0 ? this.Aliases[0] : base.ToString();
        }
    }

    public class CommandArgumentInfo : ICommandArgumentInfo
    {
        private readonly PropertyInfo property;
        private readonly UserCommandArgumentAttribute attribute;
        private readonly string argumentName;

        public CommandArgumentInfo(PropertyInfo property, UserCommandArgumentAttribute attribute)
        {
            this.property = property;
            this.attribute = attribute;
            this.argumentName = attribute.Name ?? ToArgumentName(property.Name);
        }

        public PropertyInfo Property
        {
            get { return this.property; }
        }

        public string ArgumentName
        {
            get { return this.argumentName; }
        }

        public string Alias
        {
            get { return this.attribute.Alias; }
        }

        public string Description
        {
            get { return this.attribute.Description; }
        }

        public bool IsOptional
        {
            get { return this.attribute.Optional; }
        }

        public bool IsAnonymous
        {
            get { return this.attribute.Anonymous; }
        }

        public bool IsDefault
        {
            get { return this.attribute.Default; }
        }

        public bool IsHidden
        {
            get { return this.attribute.Hidden; }
        }

        // an argument of a nullable type is left out as null
        public bool IsRequired
        {
            get { return this.attribute.IsRequired && Nullable.GetUnderlyingType(this.property.PropertyType) == null; }
        }

        public Type ArgumentType
        {
            get { return this.property.PropertyType; }
        }

        public Type ParameterType
        {
            get { return this.attribute.ParameterType; }
        }

        // "ServiceUrl" becomes "service-url".
        private static string ToArgumentName(string propertyName)
        {
            var sb = new StringBuilder();
            for (int i = 0; i < propertyName.Length; i++)
            {
                char c = propertyName[i];
                if (char.IsUpper(c) && i > 0)
                {
                    sb.Append('-');
                }

                sb.Append(char.ToLowerInvariant(c));
            }

            return sb.ToString();
        }
    }
}
