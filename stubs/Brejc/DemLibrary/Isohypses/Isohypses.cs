// Stand-in for the missing Brejc.DemLibrary library: contour lines as polylines and their conversion from and to
// shapefiles (polylines with an ELEVATION attribute).
using System;
using System.Collections.Generic;
using System.Linq;
using Brejc.Geometry;
using Brejc.Geometry.Contours;
using Brejc.Geometry.ExternalFormats.Dbase;
using Brejc.Geometry.ExternalFormats.Shapefiles;

namespace Brejc.DemLibrary.Isohypses
{
    public class ContourLineAsPolyline : IContourLine
    {
        private readonly double elevation;
        private readonly IPointD2List points;

        public ContourLineAsPolyline(double elevation, IPointD2List points)
        {
            this.elevation = elevation;
            this.points = points;
        }

        public double Elevation
        {
            get { return this.elevation; }
        }

        public IPointD2List Points
        {
            get { return this.points; }
        }

        public Bounds2 Bounds
        {
            get
            {
                Bounds2 bounds = new Bounds2();
                this.points.ForEachPoint((x, y) => bounds.ExtendToCover(x, y));
                return bounds;
            }
        }
    }

    public static class ContoursAsShapefileDataSource
    {
        public const string ElevationFieldName = "ELEVATION";

        /// <summary>
        /// Reads the polylines of a shapefile as contours; the elevation comes from the ELEVATION (or first numeric)
        /// attribute, lines whose elevation is not a multiple of the interval are left out.
        /// </summary>
        public static IContoursSet ExtractContoursFromShapefile(ShapefileFile shapefile, double elevationInterval)
        {
            ContoursSet contours = new ContoursSet(4326);
            int field = -1;
            if (shapefile.HasAttributes)
            {
                DbaseField elevationField = shapefile.Attributes.Fields.FirstOrDefault(f => string.Equals(f.Name, ElevationFieldName, StringComparison.OrdinalIgnoreCase))
                    ?? shapefile.Attributes.Fields.FirstOrDefault(f => f.FieldType == DbaseFieldType.Numeric);
                field = elevationField == null ? -1 : elevationField.FieldIndex;
            }

            for (int i = 0; i < shapefile.Shapes.Count; i++)
            {
                MultiPartShape shape = shapefile.Shapes[i] as MultiPartShape;
                if (shape == null || field < 0)
                {
                    continue;
                }

                double elevation = Convert.ToDouble(shapefile.Attributes.Records[i][field], System.Globalization.CultureInfo.InvariantCulture);
                if (elevationInterval > 0 && Math.Abs(Math.IEEERemainder(elevation, elevationInterval)) > 1e-6)
                {
                    continue;
                }

                int[] parts = shape.Parts ?? new[] { 0 };
                for (int p = 0; p < parts.Length; p++)
                {
                    int end = p + 1 < parts.Length ? parts[p + 1] : shape.Points.PointsCount;
                    PointD2List points = new PointD2List(end - parts[p]);
                    for (int k = parts[p]; k < end; k++)
                    {
                        points.AddPoint(shape.Points.GetX(k), shape.Points.GetY(k));
                    }

                    contours.AddContour(new ContourLineAsPolyline(elevation, points));
                }
            }

            return contours;
        }

        public static ShapefileFile ConstructShapefileFromContours(IContoursSet contours)
        {
            ShapefileFile shapefile = new ShapefileFile();
            shapefile.Attributes = new DbaseDatabase();
            DbaseField field = shapefile.Attributes.CreateField(ElevationFieldName);
            field.FieldType = DbaseFieldType.Numeric;
            field.FieldLength = 10;
            field.DecimalCount = 2;
            foreach (IContoursForElevation elevation in contours.EnumerateElevations())
            {
                foreach (IContourLine line in elevation.EnumerateLines())
                {
                    shapefile.Shapes.Add(new PolyLine { Parts = new[] { 0 }, Points = line.Points });
                    DbaseRecord record = new DbaseRecord(shapefile.Attributes);
                    record[field.FieldIndex] = line.Elevation;
                    shapefile.Attributes.AddRecord(record);
                }
            }

            return shapefile;
        }
    }
}
