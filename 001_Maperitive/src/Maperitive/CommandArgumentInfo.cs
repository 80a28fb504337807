using System;
using System.Reflection;
using Maperitive.Commands;

namespace Maperitive
{
	/// <summary>
	/// Storage object with the information about the command's property annotated with 
	/// the <see cref="MaperitiveCommandArgumentAttribute"/>. Used to reflect the applicable properties
	/// and their attribute metadata.
	/// </summary>
	public class CommandArgumentInfo
	{
		/// <summary>
		/// An explicit attribute name wins; otherwise the property name lowercased with invariant
		/// culture, e.g. property MapWidth gives "mapwidth".
		/// </summary>
		public string Name
		{
			get
			{
				if (!string.IsNullOrEmpty(this.ArgumentAttribute.Name))
				{
					return this.ArgumentAttribute.Name;
				}
				return this.ArgumentProperty.Name.ToLowerInvariant();
			}
		}

		public MaperitiveCommandArgumentAttribute ArgumentAttribute { get; set; }

		public PropertyInfo ArgumentProperty { get; set; }

		public Type ArgumentType
		{
			get
			{
				return this.ArgumentProperty.PropertyType;
			}
		}
	}
}
