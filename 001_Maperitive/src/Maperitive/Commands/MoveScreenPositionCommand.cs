/*
 * Shifts the main map by an amount given in screen units rather than map coordinates. It passes
 * the two nullable arguments unchanged to a navigator built from the map's projection; per the
 * argument descriptions, 1 or -1 moves by a whole screen in that direction.
 */
using Brejc.Common.Commands;
using Brejc.Common.Tasks;
using Karta.MapControlling;

namespace Maperitive.Commands
{
    /// <summary>
    /// Moves the map to a new position using screen coordinates.
    /// </summary>
    [UserCommand(Alias = CommandAlias, Description = "moves the map to a new position using screen coordinates", HelpLink = "MoveScreenPos")]
    public class MoveScreenPositionCommand : UserCommandBase
    {
        public const string CommandAlias = "move-screen-pos";

        private readonly Karta.IMap map;
        private double? x;
        private double? y;

        public MoveScreenPositionCommand(IMainMapContext mainMapContext)
        {
            this.map = mainMapContext.MainMap;
        }

        [UserCommandArgument(Name = "x", Description = "screen X position (-1: move whole screen left, 1: move whole screen right)")]
        public double? X
        {
            get { return x; }
            set { x = value; }
        }

        [UserCommandArgument(Name = "y", Description = "screen Y position (-1: move whole screen up, 1: move whole screen down)")]
        public double? Y
        {
            get { return y; }
            set { y = value; }
        }

        public override void Execute(ITaskExecutionContext context)
        {
            // Either value may be null, and it is handed to MoveByScreen as null rather than
            // replaced by zero.
            this.map.MapProjection.CreateNavigator().MoveByScreen(x, y);
        }
    }
}
