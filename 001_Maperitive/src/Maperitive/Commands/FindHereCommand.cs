/*
 * Limits the shared find query to an area supplied as a hidden Bounds argument. It copies Bounds
 * into the base class's QueryArea just before the layers are queried, so with no bounds the area
 * stays null.
 */
using System;
using Brejc.Common.Commands;
using Brejc.Geometry;
using Brejc.OsmLibrary.Specifications;
using Karta;
using Karta.MapControlling;


namespace Maperitive.Commands
{
    [UserCommand(Alias = CommandAlias, Description = "searches for map data using a query language, but limited to a specific area", HelpLink = "FindHere")]
    [CLSCompliant(false)]
    public class FindHereCommand : FindCommandBase
    {
        public const string CommandAlias = "find-here";

        public FindHereCommand(IMainMapContext mainMapContext, MappingShellContext mappingShellContext, ISpatialConditionEvaluationContext spatialConditionEvaluationContext)
            : base(mainMapContext, mappingShellContext, spatialConditionEvaluationContext)
        {
        }

        [UserCommandArgument(Hidden = true)]
        public IGeometryBounds Bounds { get; set; }

        protected override void RestrictQueryMapArea()
        {
            this.QueryArea = this.Bounds;
        }
    }
}
