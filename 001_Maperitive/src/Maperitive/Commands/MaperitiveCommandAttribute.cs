using System;
using System.Diagnostics.CodeAnalysis;

namespace Maperitive.Commands
{
	/// <summary>
	/// Attribute identifying a Maperitive command.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, Inherited = false, AllowMultiple = false)]
	public sealed class MaperitiveCommandAttribute : Attribute
	{
		private string[] aliases;
		private string description;
		private bool supportExplicitArgs;

		/// <summary>
		/// Command alias. The same as <see cref="Aliases"/>[0].
		/// </summary>
		public string Alias
		{
			// Reading before any alias is set throws, since the array is still null.
			get
			{
				return this.aliases[0];
			}
			// Setting Alias replaces the whole array with one entry, dropping any earlier aliases.
			set
			{
				this.aliases = new[] { value };
			}
		}

		/// <summary>
		/// Command aliases.
		/// </summary>
		[SuppressMessage("Microsoft.Performance", "CA1819:PropertiesShouldNotReturnArrays")]
		public string[] Aliases
		{
			get
			{
				return this.aliases;
			}
			// Aliases[0] is the name shown in help text.
			set
			{
				this.aliases = value;
			}
		}

		/// <summary>
		/// Command description.
		/// </summary>
		public string Description
		{
			get
			{
				return this.description;
			}
			set
			{
				this.description = value;
			}
		}		

		/// <summary>
		/// Is the command supporting explictly named arguments? Or is argument list required?
		/// </summary>
		public bool SupportExplicitArgs
		{
			get
			{
				return this.supportExplicitArgs;
			}
			// True means each argument must be written as name=value; false means arguments are
			// read by position in Order.
			set
			{
				this.supportExplicitArgs = value;
			}
		}
	}
}
