// Stand-in for the missing Brejc.Common library: the command attributes read by the command parser.
using System;

namespace Brejc.Common.Commands
{
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public sealed class UserCommandAttribute : Attribute
    {
        private string[] aliases = new string[0];

        public string Alias
        {
            get { return this.aliases.Length > 0 ? this.aliases[0] : null; }
            set { this.aliases = new[] { value }; }
        }

        public string[] Aliases
        {
            get { return this.aliases; }
            set { this.aliases = value; }
        }

        public string Description { get; set; }

        public string HelpLink { get; set; }

        public bool Hidden { get; set; }
    }

    [AttributeUsage(AttributeTargets.Property, Inherited = true)]
    public sealed class UserCommandArgumentAttribute : Attribute
    {
        private bool optional;

        public string Name { get; set; }

        public string Alias { get; set; }

        public string Description { get; set; }

        public bool Optional
        {
            get { return this.optional; }
            set { this.optional = value; }
        }

        /// <summary>An argument is required unless the attribute says <c>Optional = true</c> (or its type is nullable, see CommandArgumentInfo).</summary>
        public bool IsRequired
        {
            get { return !this.optional; }
        }

        /// <summary>The argument that takes a value given without a name.</summary>
        public bool Default { get; set; }

        /// <summary>The argument that takes the whole argument text.</summary>
        public bool Anonymous { get; set; }

        public bool Hidden { get; set; }

        /// <summary>The scripting parameter type that supplies the value when the argument is not given.</summary>
        public Type ParameterType { get; set; }
    }
}
