// Stand-in for the missing Karta map engine: contour lines stored in an SQLite file (table contours: elevation REAL, srid INTEGER, points TEXT as "x y,x y,...").
using System;
using System.Globalization;
using Brejc.Common.FileSystem;
using Brejc.DemLibrary.Isohypses;
using Brejc.Geometry;
using Brejc.Geometry.Contours;
using Mono.Data.Sqlite;

namespace Karta.DataSources.Contours
{
    public class ContoursInSqliteDataSource
    {
        private readonly string fileName;
        private readonly IFileSystem fileSystem;

        public ContoursInSqliteDataSource(string fileName, IFileSystem fileSystem)
        {
            this.fileName = fileName;
            this.fileSystem = fileSystem;
        }

        /// <summary>
        /// Reads the contours whose elevation is a multiple of the interval and which touch the bounds (all if the bounds are not set).
        /// </summary>
        public IContoursSet FetchContours(int contourInterval, BoundingBox bounds)
        {
            if (!this.fileSystem.DoesFileExist(this.fileName))
            {
                throw new System.IO.FileNotFoundException("The contours file does not exist", this.fileName);
            }

            ContoursSet set = null;
            using (SqliteConnection connection = new SqliteConnection("Data Source=" + this.fileName + ";Read Only=True"))
            {
                connection.Open();
                using (SqliteCommand command = new SqliteCommand("SELECT elevation, srid, points FROM contours", connection))
                using (SqliteDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        double elevation = reader.GetDouble(0);
                        int srid = reader.GetInt32(1);
                        if (set == null)
                        {
                            set = new ContoursSet(srid);
                        }

                        if (contourInterval > 1 && elevation % contourInterval != 0)
                        {
                            continue;
                        }

                        ContourLineAsPolyline line = new ContourLineAsPolyline(elevation, ParsePoints(reader.GetString(2)));
                        if (bounds.IsSet && !Intersects(line.Bounds, bounds.Bounds))
                        {
                            continue;
                        }

                        set.AddContour(line);
                    }
                }
            }

            return set ?? new ContoursSet(bounds.Srid);
        }

        private static IPointD2List ParsePoints(string text)
        {
            string[] pairs = text.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            PointD2List points = new PointD2List(pairs.Length);
            foreach (string pair in pairs)
            {
                string[] xy = pair.Trim().Split(' ');
                points.AddPoint(double.Parse(xy[0], CultureInfo.InvariantCulture), double.Parse(xy[1], CultureInfo.InvariantCulture));
            }

            return points;
        }

        private static bool Intersects(Bounds2 a, Bounds2 b)
        {
            return a.MinX <= b.MaxX && b.MinX <= a.MaxX && a.MinY <= b.MaxY && b.MinY <= a.MaxY;
        }
    }
}
