/*
 * Centres the main map on a given x, y position, optionally at a given zoom. Each call builds a
 * fresh navigator from the map's projection, turns the two Angular arguments into a point by their
 * Angle values and picks the navigator overload by whether a zoom was given.
 */
using Brejc.Common.Commands;
using Brejc.Common.Tasks;
using Brejc.Geometry;
using Karta.MapControlling;

namespace Maperitive.Commands
{
    /// <summary>
    /// Moves the map to a new position.
    /// </summary>
    [UserCommand(Alias = CommandAlias, Description = "moves the map to a new position", HelpLink = "MovePos")]
    public class MovePositionCommand : UserCommandBase
    {
        public const string CommandAlias = "move-pos";

        private readonly Karta.IMap map;
        private Angular x;
        private Angular y;
        /// <summary>
        /// Null means no zoom argument was given, which selects the overload without a zoom.
        /// </summary>
        private double? zoom = null;

        public MovePositionCommand(IMainMapContext mainMapContext)
        {
            this.map = mainMapContext.MainMap;
        }

        [UserCommandArgument(Name = "x", Description = "x")]
        public Angular X
        {
            get { return x; }
            set { x = value; }
        }

        [UserCommandArgument(Name = "y", Description = "y")]
        public Angular Y
        {
            get { return y; }
            set { y = value; }
        }

        [UserCommandArgument(Name = "zoom", Description = "zoom")]
        public double? Zoom
        {
            get { return zoom; }
            set { zoom = value; }
        }

        public override void Execute(ITaskExecutionContext context)
        {
            Brejc.MapProjections.IMapNavigator mapNavigator = this.map.MapProjection.CreateNavigator();
            // X goes first and Y second in the point, each as the Angle of its Angular value.
            PointD2 pos = new PointD2(x.Angle, y.Angle);
            if (zoom.HasValue)
            {
                mapNavigator.CenterMapOnPoint(pos, zoom.Value);
            }
            else
            {
                mapNavigator.CenterMapOnPoint(pos);
            }
        }
    }
}
