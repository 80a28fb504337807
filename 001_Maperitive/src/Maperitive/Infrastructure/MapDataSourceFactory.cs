/*
 * Creates map data sources and decorations. Sources backed by files are resolved from the Windsor
 * container with named arguments, so the container supplies their other dependencies and tracks
 * the instances. Highlight sources and map decorations are constructed directly with the shared
 * rendering rule properties registry.
 */
using System.Collections.Generic;
using Castle.Windsor;
using Karta.DataSources;
using Karta.DataSources.Contours;
using Karta.DataSources.Gpx;
using Karta.RenderingRules;
using Maperitive.Services;
using Brejc.DemLibrary.Ibf;
using Brejc.GpsLibrary.Gpx;

namespace Maperitive.Infrastructure
{
	public class MapDataSourceFactory : IMapDataSourceFactory
	{
		private readonly IWindsorContainer windsorContainer;
		private readonly IRenderingRulesetsRegistry rulesetsRegistry;
		private readonly IRenderingRulePropertiesRegistry renderingRulePropertiesRegistry;

		public MapDataSourceFactory(IWindsorContainer windsorContainer,
			IRenderingRulesetsRegistry rulesetsRegistry, IRenderingRulePropertiesRegistry renderingRulePropertiesRegistry)
		{
			this.windsorContainer = windsorContainer;
			this.rulesetsRegistry = rulesetsRegistry;
			this.renderingRulePropertiesRegistry = renderingRulePropertiesRegistry;
		}

		public ContoursDataSource CreateContoursDataSource(IbfFile ibfFile, IRenderingRuleset rules)
		{
			// The keys are matched against the constructor parameter names of ContoursDataSource,
			// so renaming one of those parameters breaks this resolution. These values take the
			// place of what the container would supply for those parameters.
			Dictionary<string, object> arguments = new Dictionary<string, object>
			                                       	{
			                                       		{"ibfFile", ibfFile},
			                                       		{"rules", rules}
			                                       	};

			return windsorContainer.Resolve<ContoursDataSource>(arguments);
		}

		public GpxDataSource CreateGpxDataSource(GpxFile gpxFile)
		{
			Dictionary<string, object> arguments = new Dictionary<string, object>
			                                       	{
			                                       		{"gpxFile", gpxFile }
			                                       	};

			return windsorContainer.Resolve<GpxDataSource>(arguments);
		}

		public HighlightMapDataSource CreateHighlightMapDataSource(IRenderingRuleset ruleset)
		{
			// Built with new, so the container does not track this instance, and kernel creation
			// and destruction events, such as those the settings and clavis facilities hook, do
			// not fire for it.
			return new HighlightMapDataSource(ruleset, this.renderingRulePropertiesRegistry);
		}

		public MapDecoration CreateMapDecoration(IRenderingRuleset ruleset)
		{
			return new MapDecoration(this.renderingRulePropertiesRegistry, ruleset);
		}

		public OsmFileMapDataSource CreateOsmFileMapDataSource(string fileName, IRenderingRuleset rules)
		{
			Dictionary<string, object> arguments = new Dictionary<string, object>
			                                       	{
			                                       		{"fileName", fileName},
			                                       		{"rules", rules}
			                                       	};
			// As with contours, the keys "fileName" and "rules" must match the
			// OsmFileMapDataSource constructor parameter names.
			return windsorContainer.Resolve<OsmFileMapDataSource>(arguments);
		}
	}
}
