using System;
using Brejc.Common.Commands;
using Brejc.Common.Tasks;
using Karta;
using Karta.MapControlling;

namespace Maperitive.Commands
{
	/// <summary>
	/// Command for displaying a list of available map sources.
	/// </summary>
	[UserCommand(Alias = CommandAlias, Description = "displays a list of all map sources on the map", HelpLink = "ListSources")]
	public class ListDataSourcesCommand : UserCommandBase
	{
		/// <summary>
		/// Alias for this command.
		/// </summary>
		public const string CommandAlias = "list-sources";

		private readonly IMap map;
		
		/// <summary>
		/// Initializes a new instance of the <see cref="ListDataSourcesCommand"/> class.
		/// </summary>
		/// <param name="mainMapContext">The main map context.</param>
		public ListDataSourcesCommand(IMainMapContext mainMapContext)
		{
			this.map = mainMapContext.MainMap;
		}

		/// <inheritdoc />
		public override void Execute(ITaskExecutionContext context)
		{
			// Numbering starts at 1 and counts only the layers listed.
			int position = 1;
			// System layers are left out of both the listing and the numbering.
			foreach (IMapDataLayer layer in this.map.EnumerateLayers(x => !x.IsSystem))
			{
				string line = String.Format(
						System.Globalization.CultureInfo.InvariantCulture,
						"{0}: {1}",
						position++,
						layer);

				context.Write(line);
			}

			// The position advances only for listed layers, so if it is still 1, nothing was
			// listed.
			if (position == 1)
			{
				context.Write("The map is empty");
			}
		}
	}
}
