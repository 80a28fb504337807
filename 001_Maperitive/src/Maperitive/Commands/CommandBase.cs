/*
 * Turns the string arguments parsed from a command line into values on the command's own
 * properties. AssignArguments picks one of two paths from the CommandInfo flag. In the positional
 * path, the i-th string goes to the i-th argument in Order. In the named path, each string must
 * look like name=value. Both paths end in AssignArgument, which converts the text with
 * invariant-culture Convert.ChangeType, unwrapping Nullable types, and sets the property by
 * reflection. Format errors and unknown, unnamed or missing arguments surface as
 * CommandParsingException.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;

namespace Maperitive.Commands
{
	/// <summary>
	/// Base command class supporting basic functionality.
	/// </summary>
	public abstract class CommandBase : ICommand
	{
		#region ICommand members

		public abstract void Execute(CommandExecutionContext context);

		#endregion

		[SuppressMessage("Microsoft.Globalization", "CA1309:UseOrdinalStringComparison", MessageId = "System.String.Compare(System.String,System.String,System.StringComparison)")]
		public void AssignArguments(IList<string> args, CommandInfo commandInfo)
		{
			if (!commandInfo.SupportExplicitArgs)
			{
				// order based argument assignment
				this.ApplyArgumentsByOrder(args, commandInfo);
				return;
			}

			// name based argument assignment
			this.ApplyArgumentsByName(args, commandInfo);
		}

		private void ApplyArgumentsByName(IList<string> args, CommandInfo commandInfo)
		{
			foreach (string arg in args)
			{
				KeyValuePair<string, string> namedArg = ExtractNamedArg(arg);
				string argName = namedArg.Key;

				// An unknown name stops assignment at that point, and arguments assigned earlier
				// in the loop stay set.
				if (!commandInfo.HasArgument(argName))
				{
					string message = string.Format(CultureInfo.InvariantCulture, "Argument '{0}' is not supported", argName);
					throw new CommandParsingException(message);
				}
				CommandArgumentInfo argInfo = commandInfo.GetArgument(argName);
				this.AssignArgument(namedArg.Value, argInfo);
			}
		}

		private static KeyValuePair<string, string> ExtractNamedArg(string argument)
		{
			// Splits at the first '=', so 'tag=a=b' gives name 'tag' and value 'a=b'.
			int sepPos = argument.IndexOf('=');
			if (sepPos == -1)
			{
				string message = string.Format(CultureInfo.InvariantCulture, "Argument '{0}' should be explicitly named", argument);
				throw new CommandParsingException(message);
			}
			string argName = argument.Substring(0, sepPos);
			string argValue = argument.Substring(sepPos + 1);
			// The tokenizer keeps these quotes because the token starts with the name, as in
			// 'file="a b"'. Here the first and last characters are dropped, which gives 'a b'.
			if (argValue.StartsWith("\"", StringComparison.OrdinalIgnoreCase))
			{
				argValue = argValue.Substring(1, argValue.Length - 2);
			}
			return new KeyValuePair<string, string>(argName, argValue);
		}

		private void ApplyArgumentsByOrder(IList<string> args, CommandInfo commandInfo)
		{
			// The loop runs over the declared arguments, so strings beyond their count are
			// ignored.
			for (int i = 0; i < commandInfo.Arguments.Count; i++)
			{
				CommandArgumentInfo argInfo = commandInfo.Arguments[i];
				// When the strings run out, an optional argument ends assignment and leaves it and
				// all later arguments untouched. A required one throws, naming its Description.
				if (i >= args.Count)
				{
					if (argInfo.ArgumentAttribute.Optional)
					{
						return; // no need to go any further
					}
					if (commandInfo.Arguments.Count != 1 || !argInfo.ArgumentAttribute.Optional)
					{
						// raise error
						string message = string.Format(CultureInfo.InvariantCulture, "Argument '{0}' is missing", argInfo.ArgumentAttribute.Description);
						throw new CommandParsingException(message);
					}
				}
				else
				{
					this.AssignArgument(args[i], argInfo);
				}
			}
		}

		private void AssignArgument(string argValue, CommandArgumentInfo argumentInfo)
		{
			try
			{
				object val = ConvertArgValueFromString(argValue, argumentInfo);
				argumentInfo.ArgumentProperty.SetValue(this, val, null);
			}
			catch (FormatException fex)
			{
				string message = string.Format(CultureInfo.InvariantCulture, "Argument {0} has invalid value ('{1}')", argumentInfo.Name, argValue);
				throw new CommandParsingException(message, fex);
			}
		}

		private static object ConvertArgValueFromString(string argValue, CommandArgumentInfo argumentInfo)
		{
			Type argumentType = argumentInfo.ArgumentType;
			// Convert.ChangeType cannot target Nullable<T> directly, so the underlying type is
			// used. For example, '12' for an int? property becomes a boxed 12.
			if (argumentType.IsGenericType && argumentType.GetGenericTypeDefinition() == typeof(Nullable<>))
			{
				// Nullable<T>
				if (argValue == null)
				{
					return null;
				}
				Type underlyingType = Nullable.GetUnderlyingType(argumentType);
				return Convert.ChangeType(argValue, underlyingType, CultureInfo.InvariantCulture);
			}
			else
			{
				// native type
				return Convert.ChangeType(argValue, argumentInfo.ArgumentType, CultureInfo.InvariantCulture);
			}
		}
	}
}
