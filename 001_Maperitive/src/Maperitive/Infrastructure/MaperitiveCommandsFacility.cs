/*
 * Castle facility that passes each registered component whose service is an ICommand to the
 * ICommandParser, under the aliases in its MaperitiveCommandAttribute. A command type with no such
 * attribute, or with an empty alias list, makes its registration throw InvalidOperationException.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Castle.Core.Configuration;
using Castle.MicroKernel;
using Maperitive.Commands;

namespace Maperitive.Infrastructure
{
	public class MaperitiveCommandsFacility : IFacility
	{
		private IKernel kernel;

		public void Init(IKernel kernel, IConfiguration facilityConfig)
		{
			this.kernel = kernel;
			kernel.ComponentRegistered += ComponentRegistered;
		}

		public void Terminate() { }

		private void ComponentRegistered(string key, IHandler handler)
		{
			// Add all commands to the command parser
			if (typeof(ICommand).IsAssignableFrom(handler.ComponentModel.Service))
			{
				Type commandType = handler.ComponentModel.Implementation;
				// Inherited attributes are not searched, so the attribute must be declared on the
				// implementation class itself. Only the first match is used.
				object[] commandAttributes = commandType.GetCustomAttributes(typeof(MaperitiveCommandAttribute), false);
				if (commandAttributes.Length == 0)
				{
					ThrowNoAliasesException(commandType);
					return;
				}
				MaperitiveCommandAttribute commandAttribute = (MaperitiveCommandAttribute)commandAttributes[0];
				if (commandAttribute.Aliases.Length == 0)
				{
					ThrowNoAliasesException(commandType);
					return;
				}
				// The parser is resolved for each command registration and released right after.
				// ICommandParser must therefore be registered before any command type.
				ICommandParser commandParser = this.kernel.Resolve<ICommandParser>();
				commandParser.RegisterCommandType(commandType, commandAttribute.Aliases);
				this.kernel.ReleaseComponent(commandParser);
			}
		}

		private static void ThrowNoAliasesException(Type commandType)
		{
			string message = string.Format(System.Globalization.CultureInfo.InvariantCulture, "Kosmos command type {0} has no aliases defined", commandType.FullName);
			throw new InvalidOperationException(message);
		}
	}
}
