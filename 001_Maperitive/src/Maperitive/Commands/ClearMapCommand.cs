/*
 * Empties the main map of all its map sources and, in the same step, resets the map data layer
 * registry scripting parameter. The second step keeps the parameter's value from outliving the
 * cleared sources. Later commands that take a source index, such as set-source, resolve against
 * that parameter.
 */
using Brejc.Common.Commands;
using Brejc.Common.Tasks;
using Karta;
using Karta.MapControlling;
using Karta.Scripting.Parameters;

namespace Maperitive.Commands
{
    [UserCommand(Alias = CommandAlias, Description = "clears the map (removes all map sources)")]
    public class ClearMapCommand : UserCommandBase
    {
        public const string CommandAlias = "clear-map";
        private readonly IMap map;
        private readonly IMapDataLayerRegistryParameter mapDataLayerRegistryParameter;

        public ClearMapCommand(IMainMapContext mainMapContext, IMapDataLayerRegistryParameter mapDataLayerRegistryParameter)
        {
            // The main map is read once here and kept for the command's lifetime.
            this.map = mainMapContext.MainMap;
            this.mapDataLayerRegistryParameter = mapDataLayerRegistryParameter;
        }

        public override void Execute(ITaskExecutionContext context)
        {
            this.map.Clear();
            // Runs after the map is cleared so that the parameter is reset only after the map
            // holds no sources.
            this.mapDataLayerRegistryParameter.ResetValue();
        }
    }
}
