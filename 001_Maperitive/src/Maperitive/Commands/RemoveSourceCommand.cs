/*
 * Removes a user map layer, chosen by index, from the main map. The layer is looked up by index,
 * system layers are refused, the mapping shell context removes it, and then the shared parameter
 * holding a layer index is reset.
 */
using System.Collections.Generic;
using Brejc.Common.Commands;
using Brejc.Common.Tasks;
using Karta.MapControlling;
using Karta.Scripting.Parameters;


namespace Maperitive.Commands
{
    /// <summary>
    /// Removes a specific map source from the map.
    /// </summary>
    [UserCommand(Alias = CommandAlias, Description = "removes a specific map source from the map", HelpLink = "RemoveSource")]
    public class RemoveSourceCommand : UserCommandBase
    {
        public const string CommandAlias = "remove-source";

        private readonly Karta.IMap map;
        private readonly MappingShellContext mappingShellContext;
        private readonly IMapDataLayerRegistryParameter mapDataLayerRegistryParameter;

        private int sourceIndex;

        public RemoveSourceCommand(IMainMapContext mainMapContext, MappingShellContext mappingShellContext, IMapDataLayerRegistryParameter mapDataLayerRegistryParameter)
        {
            this.map = mainMapContext.MainMap;
            this.mappingShellContext = mappingShellContext;
            this.mapDataLayerRegistryParameter = mapDataLayerRegistryParameter;
        }

        /// <summary>
        /// The parameter type ties this argument to the same shared layer-index parameter that
        /// load-image sets after adding a layer.
        /// </summary>
        [UserCommandArgument(Name = "index", Description = "source index", ParameterType = typeof(IMapDataLayerRegistryParameter))]
        public int SourceIndex
        {
            get { return sourceIndex; }
            set { sourceIndex = value; }
        }

        public override void Execute(ITaskExecutionContext context)
        {
            try
            {
                // A KeyNotFoundException from this lookup or the removal is reported below with
                // the index that was asked for.
                var mapLayer = this.map.GetUserLayerByIndex(sourceIndex);
                if (mapLayer.IsSystem)
                {
                    throw new CommandExecutionException("Cannot remove a built-in source");
                }
                this.mappingShellContext.RemoveLayer(mapLayer);
                // Reset only after a successful removal; a refused or failed removal leaves the
                // parameter as it was.
                this.mapDataLayerRegistryParameter.ResetValue();
            }
            catch (KeyNotFoundException)
            {
                throw new CommandExecutionException("There is no map source with an index {0}", sourceIndex);
            }
        }
    }
}
