// Stand-in for the missing Karta map engine: the 3D world (terrain texture, DEM and the terrain mesh) for the Collada export.
using System;
using System.Collections.Generic;
using Brejc.Common.Tasks;
using Brejc.Geometry;
using Brejc.Rasters;
using Brejc.SpatialReferencing;

namespace Karta.D3
{
    public class World
    {
        private readonly List<double[]> vertices = new List<double[]>();
        private readonly List<double[]> textureCoordinates = new List<double[]>();
        private readonly List<int> triangles = new List<int>();

        public World(string name)
        {
            this.Name = name;
        }

        public string Name { get; private set; }

        public string Title { get; set; }

        public string Description { get; set; }

        public IBitmapRaster TerrainTextureBitmap { get; set; }

        public IRaster Dem { get; set; }

        /// <summary>
        /// Terrain mesh vertices (x, y, z in metres, x east, y north, z up), relative to the mesh center.
        /// </summary>
        public IList<double[]> Vertices
        {
            get { return this.vertices; }
        }

        /// <summary>
        /// Texture coordinates (u, v) of each vertex on the terrain texture bitmap.
        /// </summary>
        public IList<double[]> TextureCoordinates
        {
            get { return this.textureCoordinates; }
        }

        /// <summary>
        /// Vertex indices, three per triangle.
        /// </summary>
        public IList<int> Triangles
        {
            get { return this.triangles; }
        }
    }

    /// <summary>
    /// Builds the terrain mesh from the DEM: a regular grid of DEM cells, thinned out to keep within the point limit.
    /// </summary>
    public class TinGeometryGenerator
    {
        private readonly ISrsRegistry srsRegistry;
        private readonly ISrsTransformationService srsTransformationService;

        public TinGeometryGenerator(ISrsRegistry srsRegistry, ISrsTransformationService srsTransformationService)
        {
            this.srsRegistry = srsRegistry;
            this.srsTransformationService = srsTransformationService;
            this.ErrorThreshold = 1;
            this.PointLimit = 200000;
            this.ElevationRatio = 1;
        }

        public float ErrorThreshold { get; set; }

        public int PointLimit { get; set; }

        public float ElevationRatio { get; set; }

        public void Generate(ITaskExecutionContext context, World world)
        {
            IRaster dem = world.Dem;
            int step = 1;
            while (((((dem.RasterWidth - 1) / step) + 1) * (((dem.RasterHeight - 1) / step) + 1)) > Math.Max(4, this.PointLimit))
            {
                step++;
            }

            int columns = ((dem.RasterWidth - 1) / step) + 1;
            int rows = ((dem.RasterHeight - 1) / step) + 1;
            context.Write("Generating the terrain mesh ({0}x{1} points)...", columns, rows);

            BoundingBox textureBbox = world.TerrainTextureBitmap.RasterBbox;
            PointD2 center = this.ToMercator(dem.RasterBbox.Bounds.Center, dem.Srid);

            // Web Mercator units are ground metres times 1 / cos(latitude).
            double metresPerUnit = 1 / Math.Cosh(center.Y / 6378137);
            for (int row = 0; row < rows; row++)
            {
                for (int column = 0; column < columns; column++)
                {
                    int x = Math.Min(column * step, dem.RasterWidth - 1);
                    int y = Math.Min(row * step, dem.RasterHeight - 1);
                    PointD2 cell = dem.GetCellCoordinates(x, y);
                    PointD2 mercator = this.ToMercator(cell, dem.Srid);
                    world.Vertices.Add(new[] { (mercator.X - center.X) * metresPerUnit, (mercator.Y - center.Y) * metresPerUnit, dem.GetCellValueDouble(x, y) * this.ElevationRatio });
                    PointD2 texturePoint = this.srsTransformationService.Transform(cell.X, cell.Y, dem.Srid, textureBbox.Srid);
                    world.TextureCoordinates.Add(new[]
                    {
                        (texturePoint.X - textureBbox.Bounds.MinX) / textureBbox.Bounds.DeltaX,
                        (texturePoint.Y - textureBbox.Bounds.MinY) / textureBbox.Bounds.DeltaY,
                    });
                }
            }

            for (int row = 0; row + 1 < rows; row++)
            {
                for (int column = 0; column + 1 < columns; column++)
                {
                    int a = (row * columns) + column;
                    int b = a + 1;
                    int c = a + columns;
                    int d = c + 1;
                    AddTriangle(world, a, c, b);
                    AddTriangle(world, b, c, d);
                }
            }
        }

        private static void AddTriangle(World world, int a, int b, int c)
        {
            // Counter-clockwise seen from above (z up).
            double[] pa = world.Vertices[a];
            double[] pb = world.Vertices[b];
            double[] pc = world.Vertices[c];
            double cross = ((pb[0] - pa[0]) * (pc[1] - pa[1])) - ((pb[1] - pa[1]) * (pc[0] - pa[0]));
            world.Triangles.Add(a);
            world.Triangles.Add(cross >= 0 ? b : c);
            world.Triangles.Add(cross >= 0 ? c : b);
        }

        private PointD2 ToMercator(PointD2 point, int srid)
        {
            return srid == 3857 ? point : this.srsTransformationService.Transform(point.X, point.Y, srid, 3857);
        }
    }
}
