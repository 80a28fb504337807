/*
 * Debugging command that walks the container kernel's facilities. For each
 * ComponentCountingFacility it finds, it writes three blocks to the command log: active, created
 * and destroyed components. Each block has a heading, a dashed line, one 'name : count' line per
 * entry from the facility's list, and a closing dashed line. Facilities of any other type are
 * skipped.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Brejc.Common.Commands;
using Brejc.Common.Tasks;
using Castle.MicroKernel;
using Castle.Windsor;
using Maperitive.Infrastructure;

namespace Maperitive.Commands
{
	/// <summary>
	/// Dumps the container's component counts to the command log.
	/// </summary>
	[UserCommand(Alias = CommandAlias, Description = "dumps Mapertivie's entrails to the command log (for debugging purposes)")]
	public class DumpEntrailsCommand : UserCommandBase
	{
		/// <summary>
		/// Used as the attribute's Alias, which requires a compile-time constant.
		/// </summary>
		public const string CommandAlias = "dump-entrails";
		private readonly IWindsorContainer windsorContainer;

		public DumpEntrailsCommand(IWindsorContainer windsorContainer)
		{
			this.windsorContainer = windsorContainer;
		}

		[SuppressMessage("Microsoft.Performance", "CA1800:DoNotCastUnnecessarily")]
		public override void Execute(ITaskExecutionContext context)
		{
			foreach (IFacility facility in this.windsorContainer.Kernel.GetFacilities())
			{
				if (facility is ComponentCountingFacility)
				{
					DumpComponentCount(context, (ComponentCountingFacility)facility);
				}
			}
		}

		private static void DumpComponentCount(ITaskExecutionContext context, ComponentCountingFacility facility)
		{
			DumpComponentCountFor(context, facility, "Active components:", x => x.ListActiveComponents());
			DumpComponentCountFor(context, facility, "Created components:", x => x.ListCreatedComponents());
			DumpComponentCountFor(context, facility, "Destroyed components:", x => x.ListDestroyedComponents());
		}

		/// <summary>
		/// The selector chooses which of the facility's lists to print, so all three blocks share
		/// one layout and separator lines.
		/// </summary>
		private static void DumpComponentCountFor(ITaskExecutionContext context, ComponentCountingFacility facility, string text, 
			System.Func<ComponentCountingFacility, IList<KeyValuePair<string,int>>> func)
		{
			context.Write(text);
			context.Write("------------------");
			IList<KeyValuePair<string,int>> dump = func(facility);
			foreach (KeyValuePair<string, int> entry in dump)
			{
				context.Write("{0} : {1}", entry.Key, entry.Value);
			}
			context.Write("------------------");
		}
	}
}
