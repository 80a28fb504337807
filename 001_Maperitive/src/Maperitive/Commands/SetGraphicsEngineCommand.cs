/*
 * Switches the rendering engine by name. The name is checked against the painter registry, the map
 * display is told to use that painter, and the bitmap manager is given the painter's bitmap file
 * loader. The name must be in the registry, otherwise a command execution error is raised and
 * nothing changes.
 */
using Brejc.Common.Commands;
using Brejc.Common.Tasks;
using Karta;
using Karta.Painting;

namespace Maperitive.Commands
{
    [UserCommand(Alias = CommandAlias, Description = "sets the graphics engine to use for rendering maps")]
    public class SetGraphicsEngineCommand : UserCommandBase
    {
        public const string CommandAlias = "set-gfx-engine";
        private readonly IMapDisplay mapDisplay;
        private readonly IBitmapManager bitmapManager;
        private readonly IPainterRegistry painterRegistry;

        /// <summary>
        /// The required "engine" argument, looked up in the painter registry by name.
        /// </summary>
        private string graphicsEngine;

        public SetGraphicsEngineCommand(IMapDisplay mapDisplay, IBitmapManager bitmapManager, IPainterRegistry painterRegistry)
        {
            this.mapDisplay = mapDisplay;
            this.bitmapManager = bitmapManager;
            this.painterRegistry = painterRegistry;
        }

        [UserCommandArgument(Name = "engine", Description = "graphics engine", Optional = false)]
        public string GraphicsEngine
        {
            get
            {
                return this.graphicsEngine;
            }

            set
            {
                this.graphicsEngine = value;
            }
        }

        public override void Execute(ITaskExecutionContext context)
        {
            // Validating first means an unknown name fails before the display or the bitmap
            // manager is touched, so they stay consistent with each other.
            if (!this.painterRegistry.HasPainter(this.graphicsEngine))
            {
                throw new CommandExecutionException("Unsupported graphics engine");
            }

            IPainter painter = this.painterRegistry.GetPainter(this.graphicsEngine);
            // The display is switched by name, while the loader below is taken from the painter
            // object found for that same name.
            this.mapDisplay.SetMapPainter(this.graphicsEngine);
            // Bitmap loading then matches the newly selected engine.
            this.bitmapManager.BitmapFileLoader = painter.BitmapFileLoader;
        }
    }
}
