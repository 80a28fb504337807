/*
 * Changes properties of one user map source, chosen by its index. At present only visibility can
 * be set. The layer is looked up on the main map even when no property is given, so a bad index is
 * always reported. A KeyNotFoundException from the lookup becomes a command error that names the
 * index.
 */
using System.Collections.Generic;
using Brejc.Common.Commands;
using Brejc.Common.Tasks;
using Karta;
using Karta.MapControlling;
using Karta.Scripting.Parameters;

namespace Maperitive.Commands
{
    [UserCommand(Alias = CommandAlias, Description = "sets properties of a specific map source")]
    public class SetMapSourceCommand : UserCommandBase
    {
        public const string CommandAlias = "set-source";
        private int sourceIndex;
        private readonly IMap map;

        public SetMapSourceCommand(IMainMapContext mainMapContext)
        {
            this.map = mainMapContext.MainMap;
        }

        /// <summary>
        /// ParameterType ties the index argument to the map data layer registry parameter, which
        /// clear-map resets.
        /// </summary>
        [UserCommandArgument(Name = "index", Description = "source index", ParameterType = typeof(IMapDataLayerRegistryParameter))]
        public int SourceIndex
        {
            get
            {
                return this.sourceIndex;
            }

            set
            {
                this.sourceIndex = value;
            }
        }

        [UserCommandArgument(Name = "visible", Description = "specifies whether the map source should be visible on the map or not")]
        public bool? IsVisible { get; set; }

        public override void Execute(ITaskExecutionContext context)
        {
            try
            {
                IMapDataLayer layer = this.map.GetUserLayerByIndex(this.sourceIndex);
                // When IsVisible has no value, the lookup has still validated the index but
                // nothing is modified or logged.
                if (this.IsVisible.HasValue)
                {
                    context.Write("Setting map source '{0}' visibility to {1}", layer, this.IsVisible);
                    layer.IsVisible = this.IsVisible.Value;
                }
            }
            catch (KeyNotFoundException)
            {
                // Only the lookup is expected to raise KeyNotFoundException, so it is reported as
                // an unknown source index.
                throw new CommandExecutionException("There is no map source with an index {0}", this.sourceIndex);
            }
        }
    }
}
