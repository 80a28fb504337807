// Stand-in for the missing Karta renderer: the chest extensions that register the painting, SVG, export, tiling and text services.
using Karta.DataSources.WebMaps;
using Karta.MapPainting;
using Karta.Painting;
using Karta.Painting.Svg;
using Karta.Services;
using Karta.Services.Tiling;
using Karta.Services.Tiling.MBTiles;
using TreasureChest;

namespace Karta.ChestInfrastructure
{
    public class SvgPaintingExtension : ChestExtensionBase
    {
        public override void Initialize(IChestMaster chest)
        {
            base.Initialize(chest);
            chest
                .Add<IMapPainter, MapPainter>()
                .Add<IPainterFactory, PainterFactory>()
                .Add<IPainterRegistry, PainterRegistry>()
                .Add<IBitmapManager, BitmapManager>()
                .Add<IMapBitmapExporter, MapBitmapExporter>()
                .Add<ISvgConvertersFactory, SvgConvertersFactory>()
                .Add<IWebMapTilesDiskCache, WebMapTilesDiskCache>()
                .AddTransient<ITileGenerationTask, TileGenerationTask>()
                .AddTransient<IMBTilesGenerationTask, MBTilesGenerationTask>();
        }
    }

    public class TextRenderingExtension : ChestExtensionBase
    {
        public override void Initialize(IChestMaster chest)
        {
            base.Initialize(chest);
            chest.Add<ITextFormatterFactory, TextFormatterFactory>();
        }
    }
}
