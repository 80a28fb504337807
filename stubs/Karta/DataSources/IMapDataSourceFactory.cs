// Stand-in for the missing Karta map engine: the factories of map data sources and layers.
using System;
using Brejc.Common.Misc;
using Brejc.Geometry.Contours;
using Brejc.GpsLibrary.Gpx;
using Brejc.Rasters;
using Karta.DataSources.Contours;
using Karta.DataSources.Gpx;
using Karta.DataSources.WebMaps;

namespace Karta.DataSources
{
    public interface IMapDataSourceFactory : IFactory
    {
        OsmFileMapDataSource CreateOsmFileMapDataSource();

        GpxDataSource CreateGpxDataSource(GpxFile gpxFile);

        ImageMapDataSource CreateImageMapDataSource(IBitmapRaster raster);

        ContoursDataSource CreateContoursDataSource(string fileName, IContoursSet contoursSet);
    }

    public interface IMapDataLayerFactory : IFactory
    {
        WebMapLayer CreateWebMapLayer(IWebMapProvider webMapProvider);
    }
}
