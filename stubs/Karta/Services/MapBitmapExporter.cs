// Stand-in for the missing Karta map engine: exports the map to a bitmap file.
using System;
using System.Collections.Generic;
using Brejc.Cartography;
using Brejc.Rasters;

namespace Karta.Services
{
    public interface IMapBitmapExporter
    {
        IBitmapRaster Export(string fileName, IMap map, PrintingProjectionData printingProjectionData, BitmapFileSaveSettings saveSettings, MapBitmapExportingSettings exportSettings, out IList<string> generatedFiles);
    }

    public class MapBitmapExportingSettings
    {
        public MapBitmapExportingSettings()
        {
            this.SubpixelPrecision = 1;
        }

        public int SubpixelPrecision { get; set; }

        public bool GenerateKml { get; set; }

        public bool GenerateOziMap { get; set; }

        public bool GenerateWorldFile { get; set; }
    }

    [Serializable]
    public class MapBitmapExportingException : Exception
    {
        public MapBitmapExportingException(string message)
            : base(message)
        {
        }
    }
}

namespace Karta.Services
{
    using System.Drawing;
    using System.Drawing.Imaging;
    using System.Globalization;
    using System.IO;
    using System.Text;
    using Brejc.Geometry;
    using Brejc.Geometry.Rasters;
    using Brejc.MapProjections;
    using Brejc.SpatialReferencing;
    using Karta.MapPainting;
    using Karta.Painting.Gdi;
    using Karta.Services.Tiling;

    public class MapBitmapExporter : IMapBitmapExporter
    {
        private readonly IMapPainter mapPainter;

        public MapBitmapExporter(IMapPainter mapPainter)
        {
            this.mapPainter = mapPainter;
        }

        public IBitmapRaster Export(string bitmapFileName, IMap map, PrintingProjectionData printingProjectionData, BitmapFileSaveSettings saveSettings, MapBitmapExportingSettings exportingSettings, out IList<string> generatedFiles)
        {
            IMapViewport viewport = printingProjectionData.Viewport;
            int width = (int)viewport.ScaledWidth;
            int height = (int)viewport.ScaledHeight;
            if (width <= 0 || height <= 0)
            {
                throw new MapBitmapExportingException("The bitmap would be empty (" + width + "x" + height + ").");
            }

            map.MapProjection = printingProjectionData.Projection;
            Bitmap bitmap = new Bitmap(width, height, PixelFormat.Format32bppArgb);
            using (GdiPainter painter = new GdiPainter(bitmap, viewport.RenderingScale, viewport.X, viewport.Y))
            {
                this.mapPainter.PaintMap(map, painter, null, new MapRenderingSettings());
            }

            int subpixel = Math.Max(1, exportingSettings.SubpixelPrecision);
            if (subpixel > 1)
            {
                Bitmap small = TileRenderingTaskBase.Downsample(bitmap, width / subpixel, height / subpixel);
                bitmap.Dispose();
                bitmap = small;
            }

            string fullPath = Path.GetFullPath(bitmapFileName);
            Directory.CreateDirectory(Path.GetDirectoryName(fullPath));
            bitmap.Save(fullPath, BitmapRasterFileSaver.ImageFormatFromFileName(fullPath));
            generatedFiles = new List<string> { fullPath };

            IMapProjectionSystem projection = printingProjectionData.Projection;
            PointD2 topLeft = projection.Unproject(new PointF2(viewport.X, viewport.Y));
            PointD2 bottomRight = projection.Unproject(new PointF2(viewport.X + viewport.LogicalWidth, viewport.Y + viewport.LogicalHeight));
            bool mercator = Srids.IsWebMercator(projection.MapSrid);
            PointD2 mapTopLeft = mercator ? SphericalMercator.FromLonLat(topLeft.X, topLeft.Y) : topLeft;
            PointD2 mapBottomRight = mercator ? SphericalMercator.FromLonLat(bottomRight.X, bottomRight.Y) : bottomRight;
            double cellWidth = (mapBottomRight.X - mapTopLeft.X) / bitmap.Width;
            double cellHeight = (mapBottomRight.Y - mapTopLeft.Y) / bitmap.Height;
            BitmapGeorefData georef = new BitmapGeorefData
            {
                Srid = projection.MapSrid,
                Origin = new PointD2(mapTopLeft.X, mapTopLeft.Y),
                CellWidth = cellWidth,
                CellHeight = cellHeight,
            };

            if (exportingSettings.GenerateWorldFile)
            {
                WorldFile worldFile = new WorldFile(new WorldFileHandler().ConstructWorldFileName(fullPath))
                {
                    Coordinates = new PointD2(mapTopLeft.X + cellWidth / 2, mapTopLeft.Y + cellHeight / 2),
                    PixelSizeX = cellWidth,
                    PixelSizeY = cellHeight,
                };
                worldFile.Save(null, generatedFiles);
            }

            if (exportingSettings.GenerateKml)
            {
                generatedFiles.Add(WriteKml(fullPath, topLeft, bottomRight));
            }

            if (exportingSettings.GenerateOziMap)
            {
                generatedFiles.Add(WriteOziMap(fullPath, bitmap.Width, bitmap.Height, topLeft, bottomRight));
            }

            return new BitmapRaster(bitmap, georef, fullPath);
        }

        private static string WriteKml(string bitmapFileName, PointD2 topLeft, PointD2 bottomRight)
        {
            string kmlFileName = Path.ChangeExtension(bitmapFileName, ".kml");
            string name = Path.GetFileNameWithoutExtension(bitmapFileName);
            File.WriteAllText(
                kmlFileName,
                string.Format(
                    CultureInfo.InvariantCulture,
                    "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n<kml xmlns=\"http://www.opengis.net/kml/2.2\">\n<GroundOverlay>\n<name>{0}</name>\n<Icon><href>{1}</href></Icon>\n<LatLonBox><north>{2:R}</north><south>{3:R}</south><east>{4:R}</east><west>{5:R}</west></LatLonBox>\n</GroundOverlay>\n</kml>\n",
                    name,
                    Path.GetFileName(bitmapFileName),
                    topLeft.Y,
                    bottomRight.Y,
                    bottomRight.X,
                    topLeft.X),
                Encoding.UTF8);
            return kmlFileName;
        }

        // An OziExplorer .map file calibrated with the four corners of the bitmap (WGS 84).
        private static string WriteOziMap(string bitmapFileName, int width, int height, PointD2 topLeft, PointD2 bottomRight)
        {
            string mapFileName = Path.ChangeExtension(bitmapFileName, ".map");
            StringBuilder text = new StringBuilder();
            text.Append("OziExplorer Map Data File Version 2.2\r\n");
            text.Append(Path.GetFileNameWithoutExtension(bitmapFileName)).Append("\r\n");
            text.Append(Path.GetFileName(bitmapFileName)).Append("\r\n");
            text.Append("1 ,Map Code,\r\nWGS 84,WGS 84,   0.0000,   0.0000,WGS 84\r\nReserved 1\r\nReserved 2\r\n");
            text.Append("Magnetic Variation,,,E\r\nMap Projection,Mercator,PolyCal,No,AutoCalOnly,No,BSBUseWPX,No\r\n");
            int[][] pixels = { new[] { 0, 0 }, new[] { width - 1, 0 }, new[] { width - 1, height - 1 }, new[] { 0, height - 1 } };
            double[][] coords = { new[] { topLeft.X, topLeft.Y }, new[] { bottomRight.X, topLeft.Y }, new[] { bottomRight.X, bottomRight.Y }, new[] { topLeft.X, bottomRight.Y } };
            for (int i = 1; i <= 30; i++)
            {
                if (i <= 4)
                {
                    double lon = coords[i - 1][0];
                    double lat = coords[i - 1][1];
                    text.AppendFormat(
                        CultureInfo.InvariantCulture,
                        "Point{0:00},xy,{1,5},{2,5},in, deg,{3,4},{4,8:0.000000},{5},{6,4},{7,8:0.000000},{8}, grid,   ,           ,           ,N\r\n",
                        i,
                        pixels[i - 1][0],
                        pixels[i - 1][1],
                        (int)Math.Abs(lat),
                        (Math.Abs(lat) - (int)Math.Abs(lat)) * 60,
                        lat < 0 ? "S" : "N",
                        (int)Math.Abs(lon),
                        (Math.Abs(lon) - (int)Math.Abs(lon)) * 60,
                        lon < 0 ? "W" : "E");
                }
                else
                {
                    text.AppendFormat(CultureInfo.InvariantCulture, "Point{0:00},xy,     ,     ,in, deg,    ,        ,N,    ,        ,W, grid,   ,           ,           ,N\r\n", i);
                }
            }

            text.Append("Projection Setup,,,,,,,,,,\r\nMap Feature = MF ; Map Comment = MC     These follow if they exist\r\nTrack File = TF      These follow if they exist\r\n");
            text.Append("Moving Map Parameters = MM?    These follow if they exist\r\nMM0,Yes\r\nMMPNUM,4\r\n");
            for (int i = 0; i < 4; i++)
            {
                text.AppendFormat(CultureInfo.InvariantCulture, "MMPXY,{0},{1},{2}\r\n", i + 1, pixels[i][0], pixels[i][1]);
            }

            for (int i = 0; i < 4; i++)
            {
                text.AppendFormat(CultureInfo.InvariantCulture, "MMPLL,{0},{1:0.000000},{2:0.000000}\r\n", i + 1, coords[i][0], coords[i][1]);
            }

            text.AppendFormat(CultureInfo.InvariantCulture, "IWH,Map Image Width/Height,{0},{1}\r\n", width, height);
            File.WriteAllText(mapFileName, text.ToString(), Encoding.ASCII);
            return mapFileName;
        }
    }
}
