/*
 * Marks a command property as an argument and carries its metadata: a name that replaces the
 * lowercased property name, a description used in missing-argument errors, an optional flag, and
 * the Order that sets its position.
 */
using System;

namespace Maperitive.Commands
{
	[AttributeUsage(AttributeTargets.Property, Inherited = true, AllowMultiple = false)]
	public sealed class MaperitiveCommandArgumentAttribute : Attribute
	{
		private string description;
		private int order;
		private string name;
		private bool optional = false;

		public string Description
		{
			get
			{
				return description;
			}
			set
			{
				description = value;
			}
		}

		public string Name
		{
			get
			{
				return name;
			}
			set
			{
				name = value;
			}
		}

		public bool Optional
		{
			get
			{
				return optional;
			}
			set
			{
				optional = value;
			}
		}

		public int Order
		{
			get
			{
				return order;
			}
			set
			{
				order = value;
			}
		}
	}
}
