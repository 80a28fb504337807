/*
 * Reloads one user map layer chosen by index. Execute checks that the index exists, turning the
 * lookup's KeyNotFoundException into a command error, and that the layer reports IsReloadable. It
 * keeps the layer in a field for ExecuteTask, which asks the layer to reload itself with the task
 * context and then forces a garbage collection.
 */
using System;
using System.Collections.Generic;
using Brejc.Common;
using Brejc.Common.Commands;
using Brejc.Common.Tasks;
using Karta;
using Karta.Commands;
using Karta.MapControlling;
using Karta.Scripting.Parameters;

namespace Maperitive.Commands
{
    [UserCommand(Alias = CommandAlias, Description = "reloads the map source", HelpLink = "ReloadSource")]
    public class ReloadSourceCommand : CommandTaskBase
    {
        public const string CommandAlias = "reload-source";

        private readonly IMap map;
        private int sourceIndex;
        /// <summary>
        /// Set by Execute and read by ExecuteTask.
        /// </summary>
        private IMapDataLayer layerToReload;

        public ReloadSourceCommand(IMainMapContext mainMapContext)
        {
            this.map = mainMapContext.MainMap;
        }

        [UserCommandArgument(Name = "index", Description = "source index", ParameterType = typeof(IMapDataLayerRegistryParameter))]
        public int SourceIndex
        {
            get { return sourceIndex; }
            set { sourceIndex = value; }
        }

        public override string Title
        {
            get { return "Reloading Map Source"; }
        }

        public override bool RequiresUserInput()
        {
            return false;
        }

        public override void Execute(ITaskExecutionContext context)
        {
            // Reset first, so a layer from an earlier run is never carried over when the lookup
            // throws.
            this.layerToReload = null;
            try
            {
                layerToReload = this.map.GetUserLayerByIndex(sourceIndex);
                if (!this.layerToReload.IsReloadable)
                {
                    // The format puts the description ({1}) before the index ({0}), for example "X
                    // source type (index=2) cannot be reloaded.". This exception is not a
                    // KeyNotFoundException, so it passes through the catch below unchanged.
                    throw new CommandExecutionException("{1} source type (index={0}) cannot be reloaded.", sourceIndex, this.layerToReload.Description);
                }
            }
            catch (KeyNotFoundException)
            {
                throw new CommandExecutionException("There is no map source with an index {0}", sourceIndex);
            }

            ExecuteTaskInlineOrOutline(context);
        }

        public override void ExecuteTask(ITaskExecutionContext context)
        {
            context.Write("Reloading {0} source (index={1})", this.layerToReload.Description, sourceIndex);
            this.layerToReload.Reload(context);
            // Forces a collection right after the reload, when the layer's previous data may have
            // just become unreachable.
            GC.Collect();
        }
    }
}
