/*
 * Serves as the base for commands that look up map features with a spatial query. Execute parses
 * the specification text and lets a subclass narrow the query area through RestrictQueryMapArea.
 * It then asks each queryable layer of the main map for a matching feature and merges the answers
 * into one. A non-empty result is stored in the shared MappingShellContext, summarised to the user
 * and handed to the map's highlight layer if one exists. An empty result only prints a message and
 * leaves earlier results and the highlight untouched.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Text;
using Brejc.Common.Commands;
using Brejc.Common.Parsing;
using Brejc.Common.Tasks;
using Brejc.Geometry;
using Brejc.OsmLibrary;
using Brejc.OsmLibrary.Features;
using Brejc.OsmLibrary.Parsing;
using Brejc.OsmLibrary.Specifications;
using Karta;
using Karta.DataSources;
using Karta.MapControlling;

namespace Maperitive.Commands
{
    [CLSCompliant(false)]
    public abstract class FindCommandBase : UserCommandBase
    {
        private string specificationText;
        /// <summary>
        /// Stays null unless a subclass sets QueryArea; it is attached to every per-layer query.
        /// </summary>
        private IGeometryBounds queryArea;
        private readonly IMap map;
        /// <summary>
        /// Reset on each Execute and set once any queryable layer is seen, so WarnAboutEmptyMap can
        /// tell a query that found nothing from a map with no queryable sources.
        /// </summary>
        private bool mapHasQueryableLayers;
        private readonly MappingShellContext mappingShellContext;
        private readonly ISpatialConditionEvaluationContext spatialConditionEvaluationContext;

        [UserCommandArgument(Anonymous = true, Description = "the spatial specification to use for the query")]
        public string SpecificationText
        {
            get
            {
                return this.specificationText;
            }
            set
            {
                this.specificationText = value;
            }
        }

        [SuppressMessage("Microsoft.Performance", "CA1800:DoNotCastUnnecessarily")]
        public override void Execute(ITaskExecutionContext context)
        {
            // Parsing happens first, so a syntax error throws before any layer is queried.
            ISpatialSpecification specification = ParseSpecification(context);
            context.Write("Looking for '{0}'", this.specificationText);
            FeatureReference featureReference = new FeatureReference(specification);
            IFeature resultFeature = null;
            // Must run before the loop, because each FeatureQuery reads queryArea as it is built.
            RestrictQueryMapArea();
            this.mapHasQueryableLayers = false;
            foreach (IMapDataLayer dataSource in map.EnumerateLayers(ds => ds is IQueryable))
            {
                this.mapHasQueryableLayers = true;
                IFeatureQueryExecutor featureQueryExecutor = ((IQueryable)dataSource).FeatureQueryExecutor;
                // A new query is built for each layer, with the same feature reference and the
                // same area.
                IFeature featureFromSource = featureQueryExecutor.FindFeature(new FeatureQuery(featureReference) { QueryArea = queryArea }, this.spatialConditionEvaluationContext);
                if (featureFromSource != null)
                {
                    if (resultFeature == null)
                    {
                        resultFeature = featureFromSource;
                    }
                    else
                    {
                        // Matches from several layers are combined with Merge into one result
                        // feature.
                        resultFeature = resultFeature.Merge(featureFromSource);
                    }
                }
            }
            if (this.WarnAboutEmptyMap(context, resultFeature))
            {
                return;
            }
            mappingShellContext.FeatureQueryResults = new FeatureQueryResults(resultFeature);
            DisplayQueryResults(context);
            // The predicate only accepts a HighlightLayer, so the cast sees either null or that
            // type.
            HighlightLayer highlightLayer = (HighlightLayer)map.FindLayer(x => x is HighlightLayer);
            if (highlightLayer != null)
            {
                highlightLayer.HighlightedFeature = this.mappingShellContext.FeatureQueryResults;
            }
        }

        protected FindCommandBase(IMainMapContext mainMapContext, MappingShellContext mappingShellContext, ISpatialConditionEvaluationContext spatialConditionEvaluationContext)
        {
            this.map = mainMapContext.MainMap;
            this.mappingShellContext = mappingShellContext;
            this.spatialConditionEvaluationContext = spatialConditionEvaluationContext;
        }

        protected IGeometryBounds QueryArea
        {
            get { return this.queryArea; }
            set { this.queryArea = value; }
        }

        /// <summary>
        /// Hook called just before querying; the base leaves the query area as it is.
        /// </summary>
        protected virtual void RestrictQueryMapArea()
        {
        }

        private bool WarnAboutEmptyMap(ITaskExecutionContext context, IFeature feature)
        {
            if (feature == null)
            {
                if (this.mapHasQueryableLayers)
                {
                    context.Write("Nothing found.");
                }
                else
                {
                    context.Write("There are no queryable map sources loaded.");
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Messages are reported whenever errors or warnings exist, but only a failed parse throws;
        /// with warnings alone, the parsed value is still returned.
        /// </summary>
        private ISpatialSpecification ParseSpecification(ITaskExecutionContext context)
        {
            IParser<ISpatialSpecification> parser = new SpatialSpecificationParserUsingCocoR(this.spatialConditionEvaluationContext.FunctionsRegistry);
            ParsingContext parsingContext = new ParsingContext();
            bool success = parser.Parse(this.specificationText, parsingContext);
            if (parsingContext.HasAnyErrorsOrWarnings)
            {
                ReportSyntaxErrors(parsingContext, context);
            }
            if (!success)
            {
                throw new CommandExecutionException("Syntax error in the specification definition");
            }
            return parser.Value;
        }

        private static void ReportSyntaxErrors(ParsingContext parsingContext, ITaskExecutionContext context)
        {
            context.LogError("Syntax error(s):");
            // Error lines are indented one call level under the heading.
            context.IncreaseCallDepth();
            foreach (ParsingError error in parsingContext.Errors)
            {
                context.LogError("  " + error);
            }
            context.DecreaseCallDepth();
        }

        /// <summary>
        /// Produces, for example, "Found 3 points, 5 polyline segments (mergable into 2 polylines),
        /// 1 polygons", or "Found none" when every count is zero.
        /// </summary>
        private void DisplayQueryResults(ITaskExecutionContext context)
        {
            IFeature matchingFeature = this.mappingShellContext.FeatureQueryResults.Feature;
            StringBuilder resultText = new StringBuilder();
            if (matchingFeature.Points.Count > 0)
            {
                resultText.AppendFormat("{0} points", matchingFeature.Points.Count);
            }
            // Polylines are counted twice. A merge predicate that always refuses gives the raw
            // segment count, and one that always accepts gives the count after joining.
            var polylinesWithoutMerging = matchingFeature.GetPolylines(x => true, (a, b) => false, true);
            var polylinesWithMerging = matchingFeature.GetPolylines(x => true, (a, b) => true, true);
            if (polylinesWithoutMerging.Count > 0)
            {
                // Argument {1} is the separator and is printed before the count {0}; it is added
                // only when text already exists.
                resultText.AppendFormat("{1}{0} polyline segments (mergable into {2} polylines)", polylinesWithoutMerging.Count, resultText.Length > 0? ", " : string.Empty, polylinesWithMerging.Count);
            }
            if (matchingFeature.Polygons.Count > 0)
            {
                resultText.AppendFormat("{1}{0} polygons", matchingFeature.Polygons.Count, resultText.Length > 0 ? ", " : string.Empty);
            }
            if (resultText.Length == 0)
            {
                resultText.Append("none");
            }
            resultText.Insert(0, "Found ");
            context.Write(resultText.ToString());
        }
    }
}
