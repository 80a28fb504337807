using System;
using System.Linq;
using System.Collections.Generic;
using System.CodeDom.Compiler;
using System.Globalization;
using Brejc.Geometry;
using Brejc.Geometry.ExternalFormats.Shapefiles;
using Brejc.Geometry.ExternalFormats.Dbase;

namespace maperipy {

	[GeneratedCode("python", "1.0")]
	public class Shapefile : GenericGeometryCollection {

		public Shapefile() {
		}

		public IList<LineString> line_strings {
			get {
				return Geometries.Where(g => g is LineString).Cast<LineString>().ToList();
			}
		}

		public IList<Polygon> polygons {
			get {
				return Geometries.Where(g => g is Polygon).Cast<Polygon>().ToList();
			}
		}

		public IEnumerable<Geometry> find_line_strings(Predicate<LineString> predicate) {
			return Geometries.Where(g => g is LineString && predicate(g as LineString));
		}

		public IEnumerable<Geometry> find_multi_line_strings(Predicate<MultiLineString> predicate) {
			return Geometries.Where(g => g is MultiLineString && predicate(g as MultiLineString));
		}

		public IEnumerable<Geometry> find_polygons(Predicate<Polygon> predicate) {
			return Geometries.Where(g => g is Polygon && predicate(g as Polygon));
		}

		public void save(string file_name) {
			PythonHelper.Assert(Geometries.Count > 0,
				"The shapefile is empty, nothing to save.");
			ShapefileFile shapefileFile = ToShapefileFile();
			IShapefileWriter shapefileWriter = new ShapefileWriter(App.FileSystem,
				new DbaseFileWriter(App.FileSystem));
			shapefileWriter.Write(shapefileFile, file_name);
		}

		public ShapefileFile ToShapefileFile() {
			ShapefileFile shapefileFile = new ShapefileFile();
			Geometry firstGeometry = Geometries[0];
			CreateFields(shapefileFile, firstGeometry);
			CreateRecords(shapefileFile);
			return shapefileFile;
		}

		public static Shapefile load(string file_name) {
			PythonHelper.Assert(file_name != null, "file_name is null");
			IDbaseFileReader attributesReader = new DbaseFileReader(App.FileSystem);
			IShapefileReader reader = new ShapefileReader(App.FileSystem, attributesReader);
			ShapefileFile shapefileFile = reader.Read(file_name);
			return new Shapefile(shapefileFile);
		}

		internal Shapefile(ShapefileFile file) {
			for (int i = 0; i < file.ShapesCount; ++i) {
				IShape shape = file.Shapes[i];

				if (shape is Brejc.Geometry.ExternalFormats.Shapefiles.Polygon) {
					ProcessPolygon(file, shape, i);
				}
				else if (shape is Brejc.Geometry.ExternalFormats.Shapefiles.PolyLine) {
					ProcessPolyLine(file, shape, i);
				}
				else {
					throw new NotImplementedException(string.Format(
						CultureInfo.InvariantCulture,
						"Processing of shapefile shape type {0} is not yet implemented.",
						shape.GetType().Name));
				}
			}
		}

		private static void CreateFields(ShapefileFile shapefileFile, Geometry firstGeometry) {
			shapefileFile.Attributes = new DbaseDatabase();
			foreach (string attributeKey in firstGeometry.attr.attr_keys) {
				DbaseField field = shapefileFile.Attributes.CreateField(attributeKey);
				Type attributeType = firstGeometry.attr[attributeKey].GetType();
				if (attributeType == typeof(string)) {
					field.FieldType = DbaseFieldType.Character;
					field.FieldLength = 255;
				}
				else if (attributeType == typeof(float)) {
					field.FieldType = DbaseFieldType.Float;
					field.FieldLength = 10;
					field.DecimalCount = 10;
				}
				else if (attributeType == typeof(double)) {
					field.FieldType = DbaseFieldType.Numeric;
					field.FieldLength = 10;
					field.DecimalCount = 10;
				}
				else if (attributeType == typeof(DateTime)) {
					field.FieldType = DbaseFieldType.Date;
					field.FieldLength = 8;
				}
				else if (attributeType == typeof(int)) {
					field.FieldType = DbaseFieldType.Integer;
					field.FieldLength = 8;
				}
				else {
					throw new NotSupportedException();
				}
			}
		}

		private void CreateRecords(ShapefileFile shapefileFile) {
			foreach (Geometry geometry in Geometries) {
				IShape shape;
				if (geometry is MultiLineString) {
					shape = CreatePolyLineShape((MultiLineString)geometry);
				}
				else if (geometry is LineString) {
					shape = CreatePolyLineShape((LineString)geometry);
				}
				else {
					throw new NotImplementedException();
				}
				shapefileFile.Shapes.Add(shape);
				AddAttributesForGeometry(geometry, shapefileFile);
			}
		}

		private static IShape CreatePolyLineShape(LineString geometry) {
			Brejc.Geometry.ExternalFormats.Shapefiles.PolyLine polyLine = new Brejc.Geometry.ExternalFormats.Shapefiles.PolyLine();
			PointD2List points = new PointD2List(0);
			List<int> parts = new List<int>();
			parts.Add(points.PointsCount);
			foreach (Point point in geometry.coords) {
				points.AddPoint(point.ToPointD2());
			}
			polyLine.Parts = parts.ToArray();
			polyLine.Points = points;
			return polyLine;
		}

		private static IShape CreatePolyLineShape(MultiLineString geometry) {
			Brejc.Geometry.ExternalFormats.Shapefiles.PolyLine polyLine = new Brejc.Geometry.ExternalFormats.Shapefiles.PolyLine();
			PointD2List points = new PointD2List(0);
			List<int> parts = new List<int>();
			foreach (LineString lineString in geometry.geoms) {
				parts.Add(points.PointsCount);
				foreach (Point point in lineString.coords) {
					points.AddPoint(point.ToPointD2());
				}
			}
			polyLine.Parts = parts.ToArray();
			polyLine.Points = points;
			return polyLine;
		}

		private void ProcessPolygon(ShapefileFile file, IShape shape, int shapeIndex) {
			Attributes attributes = GetAttributesForShape(file, shapeIndex);
			Brejc.Geometry.ExternalFormats.Shapefiles.Polygon polygon = (Brejc.Geometry.ExternalFormats.Shapefiles.Polygon)shape;

			int partStart1 = polygon.Parts.Length > 1 ? polygon.Parts[1] : polygon.Points.PointsCount;
			List<LinearRing> rings = new List<LinearRing>();
			rings.Add(new LinearRing(ConstructPointsFromD2List(polygon.Points, 0, partStart1)));
			for (int j = 1; j < polygon.Parts.Length; ++j) {
				int partStart = polygon.Parts[j];
				int nextPartStart = (j + 1) < polygon.Parts.Length ? polygon.Parts[j + 1] : polygon.Points.PointsCount;
				rings.Add(new LinearRing(ConstructPointsFromD2List(polygon.Points, partStart, nextPartStart - partStart)));
			}
			Geometry geometry = GeometryUtils.construct_polygon(rings);
			geometry.attr.copy_from(attributes);
			add_geometry(geometry);
		}

		private static void AddAttributesForGeometry(Geometry geometry, ShapefileFile shapefileFile) {
			DbaseRecord dbaseRecord = new DbaseRecord(shapefileFile.Attributes);
			for (int i = 0; i < shapefileFile.Attributes.FieldsCount; ++i) {
				DbaseField field = shapefileFile.Attributes.Fields[i];
				dbaseRecord[field.FieldIndex] = geometry.attr[field.Name];
			}
			shapefileFile.Attributes.AddRecord(dbaseRecord);
		}

		private void ProcessPolyLine(ShapefileFile file, IShape shape, int shapeIndex) {
			Brejc.Geometry.ExternalFormats.Shapefiles.PolyLine polyline = (Brejc.Geometry.ExternalFormats.Shapefiles.PolyLine)shape;
			if (polyline.Parts.Length == 1) {
				ProcessLineString(file, polyline, shapeIndex);
			}
			else {
				ProcessMultiLineString(file, polyline, shapeIndex);
			}
		}

		private void ProcessLineString(ShapefileFile file, Brejc.Geometry.ExternalFormats.Shapefiles.PolyLine polyLine, int shapeIndex) {
			Attributes attributes = GetAttributesForShape(file, shapeIndex);
			LineString ls = new LineString(ConstructPointsFromD2List(polyLine.Points, 0, polyLine.Points.PointsCount), attributes);
			add_geometry(ls);
		}

		private void ProcessMultiLineString(ShapefileFile file, Brejc.Geometry.ExternalFormats.Shapefiles.PolyLine polyLine, int shapeIndex) {
			Attributes attributes = GetAttributesForShape(file, shapeIndex);
			List<LineString> lineStrings = new List<LineString>();
			for (int i = 0; i < polyLine.Parts.Length; ++i) {
				int partStart = polyLine.Parts[i];
				int nextPartStart = (i + 1) < polyLine.Parts.Length ? polyLine.Parts[i + 1] : polyLine.Points.PointsCount;
				LineString ls = new LineString(ConstructPointsFromD2List(polyLine.Points, partStart, nextPartStart - partStart));
				lineStrings.Add(ls);
			}
			MultiLineString mls = new MultiLineString(attributes, lineStrings);
			add_geometry(mls);
		}

		private static IEnumerable<Point> ConstructPointsFromD2List(IPointD2List array, int startIndex, int length) {
			List<Point> points = new List<Point>(length);
			array.ForEachPoint((i, x, y) => points.Add(new Point(x, y)), startIndex, length);
			return points;
		}

		private static Attributes GetAttributesForShape(ShapefileFile file, int shapeIndex) {
			if (!file.HasAttributes) {
				return NullAttributes.Empty;
			}
			else {
				AttributesDictionary attributes = new AttributesDictionary();
				DbaseRecord dbaseRecord = file.Attributes.Records[shapeIndex];
				for (int i = 0; i < file.Attributes.FieldsCount; ++i) {
					DbaseField field = file.Attributes.Fields[i];
					attributes.add(field.Name, dbaseRecord[i]);
				}
				return attributes;
			}
		}
	}
}
