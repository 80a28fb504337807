using System;
using System.Collections;
using System.Collections.Generic;
using System.CodeDom.Compiler;
using System.Globalization;
using System.Linq;
using System.IO;

using Microsoft.Scripting;
using Microsoft.Scripting.Runtime;
using Brejc.Common.Props;
using Brejc.Geometry;
using Brejc.MapProjections;
using Brejc.OsmLibrary.Properties;
using Brejc.SpatialReferencing;
using Karta;
using Karta.DataSources;
using Karta.DataSources.WebMaps;
using Karta.DataSources.WebMaps.Providers;
using Karta.Painting;
using Karta.Scripting.Parameters;
using Maperitive;
using maperipy.Internal;
using maperipy.osm;

namespace maperipy
{
/// <summary>
/// This is a class through which the user accesses the map; that is,
/// the map that is currently present in Maperitive application,
/// displayed in its graphical interface.
/// </summary>
///
/// <remarks>
/// This class cannot be constructed; it merely serves as a namespace
/// for accessing currently opened map.
/// </remarks>
[GeneratedCode("python", "1.0")]
public static class Map
{
    #region Private fields

    private static Karta.IMap map;
    private static Karta.DataSources.WebMaps.IWebMapProviderFactory webMapProviderFactory;
    private static Karta.DataSources.IMapDataLayerFactory mapDataLayerFactory;
    private static Maperitive.MappingShellContext mappingShellContext;
    private static Brejc.Common.Props.IUserSettings userSettings;
    private static Karta.DataSources.WebMaps.IWebMapTilesDiskCache diskCache;
    private static Brejc.SpatialReferencing.ISrsRegistry srsRegistry;
    private static Karta.Scripting.Parameters.PrintingBoundsScriptingParameter printBoundsScriptingParameter;
    private static Karta.Painting.ITextFormatterFactory textFormatterFactory;

    #endregion

    #region Public properties

    /// <summary>
    /// The "original" spatial reference system identifier (SRID) of
    /// the map. You can choose the <see
    /// href="http://en.wikipedia.org/wiki/Spatial_reference_system">spatial
    /// reference system</see> (SRS) used for some operations like
    /// region selection (setting <see cref="print_bounds"/>) or cone
    /// search, using set-srs script.
    ///
    /// As opposed to the internal SRS (proj_srid), coord_srid tells
    /// you the coordinate system of all map source files and any
    /// future files opened with <see cref="add_layer"/> methods,
    /// commands for adding web maps, etc.  In other words, if you
    /// have set a specific SRS not matching the original (coordinate)
    /// SRS of map sources (e.g. by using "set-srs" for SVG export),
    /// that SRS must be used in the <b>add_*</b> methods.
    /// </summary> <value>coord_srid as an integer</value>
    public static int coord_srid
    {
        get
        {
            return NativeMap.Srid;
        }
    }

    /// <summary>
    ///
    /// </summary> <value>proj_srid as an integer</value>
    public static int proj_srid
    {
        get
        {
            return NativeMap.MapProjection.MapSrid;
        }
    }

    /// <summary>
    ///
    /// </summary> <value>layers as a IList_1</value>
    public static System.Collections.Generic.IList<MapLayer> layers
    {
        get
        {
            List<MapLayer> mapLayers = new List<MapLayer>();
            
            foreach (var nativeLayer in NativeMap.EnumerateLayers(x => !x.IsSystem))
            {
                MapLayer layer;
                if (nativeLayer is OsmFileLayer)
                {
                    layer = new OsmLayer((OsmFileLayer)nativeLayer);
                }
                else if (nativeLayer is WebMapLayer)
                {
                    layer = new webmaps.WebMapLayer((WebMapLayer)nativeLayer);
                }
                else if (nativeLayer is CustomLayerInternal)
                {
                    layer = new CustomLayer((CustomLayerInternal)nativeLayer);
                }
                else
                {
                    layer = new maperipy.MapLayer(nativeLayer);
                }
                mapLayers.Add(layer);
            }
            return mapLayers;
        }
    }

    /// <summary>
    ///
    /// </summary> <value>position as a MapPosition</value>
    public static MapPosition position
    {
        get
        {
            IMapObserver observer = map.MapProjection.Observer;
            return new MapPosition(observer.GetParameter<double>(0), observer.GetParameter<double>(1),
                                   observer.GetParameter<double>(2));
        }
        set
        {
            map.MapProjection.CreateNavigator().CenterMapOnPoint(
                new PointD2(value.x, value.y), value.zoom);
        }
    }

    /// <summary>
    /// Minimum bounding box common to all map layers. The bounds are represented in the current
    /// spatial reference system (SRS), <see cref="proj_srid"/>.
    /// </summary> <value>geo_bounds as a BoundingBox</value>
    public static BoundingBox geo_bounds
    {
        get
        {

            using (var scriptingParameter = App.Chest.Fetch<GeometryBoundsScriptingParameter>())
            {
                return new BoundingBox(scriptingParameter.Instance.FetchGeometryBounds().BoundingRectangle);
            }
        }
    }

    /// <summary>
    /// The region used for printing, that is, the bounds of the region that would be printed
    /// when printing your map. The print bounds are represented in the current spatial reference
    /// system (SRS), <see cref="proj_srid"/>.
    /// </summary> <value>print_bounds as a PrintBounds</value>
    public static PrintBounds print_bounds
    {
        get
        {
            using (var scriptingParameter = App.Chest.Fetch<PrintingBoundsScriptingParameter>())
            {
                var bounds = scriptingParameter.Instance.FetchPrintingBounds();

                if (bounds == null)
                {
                    return null;
                }
                return new PrintBounds(bounds);
            }
        }
        set
        {
            using (var scriptingParameter = App.Chest.Fetch<PrintingBoundsScriptingParameter>())
            {
                if (value != null)
                {
                    scriptingParameter.Instance.SetValue(value.NativeBounds);
                }
                else
                {
                    scriptingParameter.Instance.ResetValue();
                }
            }
        }
    }

    /// <summary>
    ///
    /// </summary> <value>rules as a maperipy.rendering_rules.Rules</value>
    public static maperipy.rendering_rules.Rules rules
    {
        get
        {
            return new maperipy.rendering_rules.Rules(map.DefaultRuleset);
        }
        set
        {
            map.DefaultRuleset = value.NativeRules;
        }
    }

    /// <summary>
    /// The bounding box of all points that are visibly rendered in the current viewport.
    /// </summary>
    public static BoundingBox visible_bounds
    {
        get
        {
            var bounds = map.MapProjection.GetMapClippingBounds();
            // If bouds are rectangular...
            if (bounds is RectangularGeometryBounds)
            {
                RectangularGeometryBounds rectBounds = (RectangularGeometryBounds)bounds;
                return new BoundingBox(rectBounds.Srid, rectBounds.Bounds);
            }
            else
            {
                return BoundingBox.empty;
            }
        }
    }

    /// <summary>
    /// Whether grid is visible.
    /// </summary> <value>grid_visible as a Boolean</value>
    public static bool grid_visible
    {
        get
        {
            return userSettings.Get2<bool>("map.decoration.grid", true);
        }
        set
        {
            userSettings.SetValue("map.decoration.grid", value);
        }
    }

    /// <summary>
    /// Whether map scale is visible.
    /// </summary> <value>map_scale_visible as a Boolean</value>
    public static bool map_scale_visible
    {
        get
        {
            return userSettings.Get2<bool>("map.decoration.scale", true);
        }
        set
        {
            userSettings.SetValue("map.decoration.scale", value);
        }
    }

    public static ITextFormatterFactory TextFormatterFactory
    {
        get { return textFormatterFactory; }
    }

    public static IMap NativeMap
    {
        get { return map; }
    }

    #endregion

    #region Public methods

    /// <summary>
    /// Adds custom layer to map.
    /// </summary>
    /// <returns>The add_custom_layer as a CustomLayer</returns>
    public static CustomLayer add_custom_layer()
    {
        var source = new CustomLayer();
        mappingShellContext.AddMapLayer(source.InternalLayer);
        return source;
    }

    /// <summary>
    /// Adds decoration - custom painting.
    /// </summary>
    public static void add_decoration(string decoration_name, Action<PaintingContext> paint_action)
    {
        var slot = new MapPaintingSlot(decoration_name, new PythonPaintDecoration(NativeMap.MapDecoration.LayerId, paint_action), 10000, 0, false, 0);
        NativeMap.MapDecoration.AddCustomPaintingSlot(slot);
    }

    /// <summary>
    /// Removes decoration.
    /// </summary>
    public static void remove_decoration(string decoration_name)
    {
        NativeMap.MapDecoration.RemoveCustomPaintingSlot(decoration_name);
    }
    
    /// <summary>
    /// Adds map source layer of any type.
    /// </summary>
    public static void add_layer(MapLayer layer)
    {
        mappingShellContext.AddMapLayer(layer.Layer);
    }

    /// <summary>
    /// Adds OSM source to Map.
    /// </summary>
    /// <param name="osm_file_name">Either an OSM XML (.osm) file or compressed OSM XML (.osm.bz2)</param>
    /// <returns>The created map layer.</returns>
    public static maperipy.osm.OsmLayer add_osm_source(string osm_file_name)
    {
        return AddOsmSource(osm_file_name, map.DefaultRuleset);
    }

    public static maperipy.osm.OsmLayer add_osm_source(maperipy.osm.OsmData osm_data, maperipy.rendering_rules.Rules rules)
    {
        using (var factory = App.Chest.Fetch<IMapDataSourceFactory>())
        {
            var source = factory.Instance.CreateOsmFileMapDataSource();
            source.OsmData = osm_data.OsmDB;

            var layer = (OsmFileLayer)source.CreateLayer();
            layer.SetRules(rules.NativeRules);

            var osmLayer = new OsmLayer(layer);
            Map.add_layer(osmLayer);
            return osmLayer;
        }
    }

    public static maperipy.osm.OsmLayer add_osm_source(string osm_file_name, string rules_file_name)
    {
        maperipy.rendering_rules.Rules rules = maperipy.rendering_rules.Rules.load_from_file(Path.GetFullPath(rules_file_name));
        return AddOsmSource(osm_file_name, rules.NativeRules);
    }

    /// <summary>
    /// Enables display of web map background (loads tiles in the background).
    /// </summary>
    /// <param name="provider">One of the following: 'bing-aerial', 'bing-hybrid', 'bing-aerial', 'google-roadmap', 'google-satellite', 'google-hybrid', 'google-physical', 'yandex-map', 'yandex-satellite', or 'stamen-terrain'</param>
    /// <returns>The added WebMapLayer</returns>
    public static maperipy.webmaps.WebMapLayer add_web_map(string provider)
    {

        PythonHelper.Assert(webMapProviderFactory.HasMapProvider(provider),
                            "No such Web map provider: '{0}'", provider);

        IWebMapProvider nativeProvider = webMapProviderFactory.CreateWebMapProvider(provider);

        WebMapLayer layer = mapDataLayerFactory.CreateWebMapLayer(nativeProvider);
        layer.DrawInBackground = true;
        layer.Opacity = 1.0;
        mappingShellContext.AddMapLayer(layer);

        return new maperipy.webmaps.WebMapLayer(layer);
    }

    /// <summary>
    /// Enables display of web map background (loads tiles in the background).
    /// </summary>
    /// <param name="provider_name">Provider name.</param>
    /// <param name="tiles_root_urls">The URLs from where to load tiles - Python list object</param>
    /// <param name="tile_pattern">Name patter for tiles (used for appending to tile root URL).</param>
    /// <returns>The created map layer.</returns>
    public static maperipy.webmaps.WebMapLayer add_web_map_custom(string provider_name,
        IEnumerable<string> tiles_root_urls, string tile_pattern = "{z}/{x}/{y}.png")
    {
        IWebMapProvider nativeProvider = new CustomOsmWebMapProvider(
            provider_name, tiles_root_urls.AsQueryable().ToArray(), userSettings, diskCache, tile_pattern);

        WebMapLayer layer = mapDataLayerFactory.CreateWebMapLayer(nativeProvider);
        layer.DrawInBackground = true;
        layer.Opacity = 1.0;
        mappingShellContext.AddMapLayer(layer);

        return new maperipy.webmaps.WebMapLayer(layer);
    }

    /// <summary>
    /// Removes all loaded map layers.
    /// </summary>
    public static void clear()
    {
        map.Clear();
    }

    /// <summary>
    /// Creates bounding box with specified bounds using current map SRID.
    /// </summary>
    /// <param name="min_x">Minimum X value (longitude).</param>
    /// <param name="min_y">Minimum Y value (latitude).</param>
    /// <param name="max_x">Maximum X value (longitude).</param>
    /// <param name="max_y">Maximum Y value (latitude).</param>
    /// <returns>The create_bbox as a BoundingBox</returns>
    public static BoundingBox create_bbox(double min_x, double min_y, double max_x, double max_y)
    {
        return new BoundingBox(map.Srid, min_x, min_y, max_x, max_y);
    }

    /// <summary>
    /// Creates printing bounds (print region) using the current map viewport settings.
    /// </summary>
    /// <returns>The create_print_bounds as a PrintBounds</returns>
    public static PrintBounds create_print_bounds()
    {
        IPrintingBounds nativeBounds = map.MapProjection.CreatePrintingBounds();
        var mapViewport = map.MapProjection.Viewport;
        nativeBounds.SetPrintingBoundsUsingViewBounds(mapViewport.X, mapViewport.Y, mapViewport.X + mapViewport.LogicalWidth, mapViewport.Y + mapViewport.LogicalHeight);
        return new PrintBounds(nativeBounds);
    }

    /// <summary>
    /// Creates printing bounds (print region) using the specified bounding box.
    /// </summary>
    public static PrintBounds create_print_bounds(BoundingBox bbox)
    {
        var nativeBbox = bbox.ToNativeBBox();
        if (nativeBbox.Srid != coord_srid)
        {
            nativeBbox = App.SrsTransformationService.TransformBbox(nativeBbox, map.Srid);
        }

        IPrintingBounds nativeBounds = map.MapProjection.CreatePrintingBounds();
        nativeBounds.SetBoundsUsingRectangularGeometryBounds(nativeBbox.ToRect());

        return new PrintBounds(nativeBounds);
    }

    public static void export_svg(string file_name)
    {
        App.run_command(String.Format(CultureInfo.InvariantCulture, "{0} file=\"{1}\"", "export-svg", file_name));
    }

    /// <summary>
    /// Ignores rendering rules. All the map objects (areas, ways, POIs) will be painted in black color.
    /// </summary>
    public static void ignore_rendering_rules()
    {
        map.MapDecoration.IgnoreRules = true;
    }

    public static MapWorkflowBuilder init_workflow()
    {
        return new MapWorkflowBuilder(map);
    }

    /// <summary>
    /// Resumes map painting.
    /// </summary>
    public static void resume_paint()
    {
        map.PaintingSuspended = false;
    }

    /// <summary>
    /// Paints decoration (parameter to action-slot methods)
    /// </summary>
    public static void paint_decoration(Action<PaintingContext> context)
    {
        // Implementation is never supposed to be called!
    }

    public static void set_map_background(Color color, float opacity)
    {
        map.MapDecoration.RenderingProperties.Set("map-background-color", color.argb);
        NumericZoomableValue value = new NumericZoomableValue(opacity);
        map.MapDecoration.RenderingProperties.Set("map-background-opacity", value);
    }

    /// <summary>
    /// Sets spatial reference system (SRS) to be used by Maperitive when projecting the display.
    /// SRS must be provided in form of SRID found at <see href="http://spatialreference.org/">
    /// spatialreference.org</see>.
    /// </summary>
    public static void set_srs(int srid)
    {
        map.SetSrs(srsRegistry.GetSrsBySrid(srid));
    }

    /// <summary>
    /// Suspends map painting.
    /// </summary>
    public static void suspend_paint()
    {
        map.PaintingSuspended = true;
    }

    /// <summary>
    /// Zooms to all map sources loaded.
    /// </summary>
    public static void zoom_all()
    {
        App.run_command("zoom-all");
    }

    /// <summary>
    /// Zooms to specified area.
    /// </summary>
    /// <param name="area">Area (bounding box) to zoom to.</param>
    public static void zoom_area(BoundingBox area)
    {
        map.MapProjection.CreateNavigator().ZoomToArea(area.ToNativeBBox().Bounds, 1.0f);
    }

    /// <summary>
    /// Zooms to specified magnification level.
    /// </summary>
    /// <param name="zoom_factor">Zoom factor.</param>
    public static void zoom(double zoom_factor)
    {
        map.MapProjection.CreateNavigator().SetZoom(zoom_factor);
    }

    /// <summary>
    /// Zooms and centers map to display area that has specified map scale.
    /// </summary>
    public static void zoom_scale(double map_scale)
    {
        float ppi = userSettings.Get2<float>("display.ppi", 100);
        map.MapProjection.CreateNavigator().SetMapScale(map_scale, ppi);
    }

    #endregion

    #region Internal methods

    internal static void Initialize(IMap map,
        IWebMapProviderFactory webMapProviderFactory,
        IMapDataLayerFactory mapDataLayerFactory,
        MappingShellContext mappingShellContext,
        IUserSettings userSettings,
        IWebMapTilesDiskCache diskCache,
        ISrsRegistry srsRegistry,
        Karta.Scripting.Parameters.PrintingBoundsScriptingParameter printBoundsScriptingParameter,
        ITextFormatterFactory textFormatterFactory)
    {
        Map.map = map;
        Map.webMapProviderFactory = webMapProviderFactory;
        Map.mapDataLayerFactory = mapDataLayerFactory;
        Map.mappingShellContext = mappingShellContext;
        Map.userSettings = userSettings;
        Map.diskCache = diskCache;
        Map.srsRegistry = srsRegistry;
        Map.printBoundsScriptingParameter = printBoundsScriptingParameter;
        Map.textFormatterFactory = textFormatterFactory;
    }

    #endregion

    #region Private methods

    private static maperipy.osm.OsmLayer AddOsmSource(string osmFileName, Karta.RenderingRules.IRenderingRuleset rules)
    {
        using (var factory = App.Chest.Fetch<IMapDataSourceFactory>())
        {
            var source = factory.Instance.CreateOsmFileMapDataSource();
            if (String.Equals(Path.GetExtension(osmFileName), ".pbf", StringComparison.OrdinalIgnoreCase))
            {
                // Pbf file
                source.LoadPbfFile(osmFileName, App.TaskExecutionContext);
            }
            else
            {
                // .osm.bz2 or .osm
                source.LoadXmlFile(osmFileName, App.TaskExecutionContext);
            }
            var layer = (OsmFileLayer)source.CreateLayer();
            layer.SetRules(rules);

            var osmLayer = new OsmLayer(layer);
            Map.add_layer(osmLayer);
            return osmLayer;
        }
    }

    #endregion

    #region Type conversions

    #endregion
}

}
