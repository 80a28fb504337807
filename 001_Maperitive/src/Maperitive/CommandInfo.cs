/*
 * Builds a command's metadata by reflecting over its type once, in the constructor. The
 * class-level MaperitiveCommandAttribute supplies the aliases, description and explicit-arguments
 * flag. Every public, readable and writable instance property carrying
 * MaperitiveCommandArgumentAttribute becomes a CommandArgumentInfo, and the list is sorted by
 * Order. The help text and the name lookups then read only that stored list, and names are matched
 * case-insensitively.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Reflection;
using System.Text;
using Maperitive.Commands;

namespace Maperitive
{
	/// <summary>
	/// Storage object containing metadata about a command.
	/// </summary>
	public class CommandInfo
	{
		public CommandInfo(Type commandType)
		{
			// A type without MaperitiveCommandAttribute makes this throw, because the first
			// attribute is read without a length check.
			this.GetCommandInfo(commandType);
		}
		
		[SuppressMessage("Microsoft.Performance", "CA1819:PropertiesShouldNotReturnArrays")]
		public string[] Aliases { get; private set; }

		public IList<CommandArgumentInfo> Arguments { get; private set; }

		public string Description { get; set; }

		public bool SupportExplicitArgs { get; private set; }

		public string CommandHelpText
		{
			get
			{
				StringBuilder sb = new StringBuilder();
				sb.AppendFormat("{0} ", this.Aliases[0]);
				if (this.SupportExplicitArgs)
				{
					foreach (CommandArgumentInfo argInfo in this.Arguments)
					{
						sb.AppendFormat("{0}=<value> ", argInfo.Name);
					}
				}
				else
				{
					foreach (CommandArgumentInfo argInfo in this.Arguments)
					{
						if (argInfo.ArgumentAttribute.Optional)
						{
							sb.AppendFormat("[{0}] ", argInfo.Name);
						}
						else
						{
							sb.AppendFormat("<{0}> ", argInfo.Name);
						}
					}
				}
				if (!string.IsNullOrEmpty(this.Description))
				{
					sb.AppendFormat("- {0}", this.Description);
				}
				return sb.ToString();
			}
		}

		public bool HasArgument(string name)
		{
			foreach (CommandArgumentInfo arg in this.Arguments)
			{
				if (string.Compare(arg.Name, name, StringComparison.OrdinalIgnoreCase) == 0)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Throws KeyNotFoundException when no name matches, which is why ApplyArgumentsByName
		/// calls HasArgument first.
		/// </summary>
		public CommandArgumentInfo GetArgument(string name)
		{
			foreach (CommandArgumentInfo arg in this.Arguments)
			{
				if (string.Compare(arg.Name, name, StringComparison.OrdinalIgnoreCase) == 0)
				{
					return arg;
				}
			}
			throw new KeyNotFoundException();
		}

		private void GetCommandInfo(Type commandType)
		{
			IEnumerable<PropertyInfo> allPropsForCommand = from prop in commandType.GetProperties(BindingFlags.Public | BindingFlags.Instance) 
															 where prop.CanRead && prop.CanWrite 
															 select prop;
			// Inherit is false, so the attribute must be declared on the command class itself.
			object[] attrs = commandType.GetCustomAttributes(typeof(MaperitiveCommandAttribute), false);
			MaperitiveCommandAttribute commandAttr = (MaperitiveCommandAttribute)attrs[0];
			this.Aliases = commandAttr.Aliases;
			this.SupportExplicitArgs = commandAttr.SupportExplicitArgs;
			this.Description = commandAttr.Description;
			List<CommandArgumentInfo> commandArgs = new List<CommandArgumentInfo>();
			foreach (PropertyInfo prop in allPropsForCommand)
			{
				MaperitiveCommandArgumentAttribute argAttr = GetCommandArgumentAttribute(prop);
				if (argAttr != null)
				{
					CommandArgumentInfo commandArg = new CommandArgumentInfo
					{
						ArgumentAttribute = argAttr,
						ArgumentProperty = prop
					};
					commandArgs.Add(commandArg);
				}
			}
			// List.Sort is not stable, so arguments with equal Order may end up in any relative
			// order. Positional assignment follows this sorted order.
			commandArgs.Sort((a, b) =>
			{
				return a.ArgumentAttribute.Order.CompareTo(b.ArgumentAttribute.Order);
			});
			this.Arguments = commandArgs;
		}

		private static MaperitiveCommandArgumentAttribute GetCommandArgumentAttribute(ICustomAttributeProvider propertyInfo)
		{
			object[] attrs = propertyInfo.GetCustomAttributes(typeof(MaperitiveCommandArgumentAttribute), true);
			// Null marks a property that is not a command argument. Only the first attribute found
			// is used.
			if (attrs.Length == 0)
			{
				return null;
			}
			return (MaperitiveCommandArgumentAttribute)attrs[0];
		}
	}
}
