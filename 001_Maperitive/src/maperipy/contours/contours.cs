namespace maperipy.contours {
    
    using System;
    using System.Collections.Generic;
    using System.CodeDom.Compiler;
    using System.Linq;
    using Microsoft.Scripting.Runtime;
    using IronPython.Runtime;
    using Brejc.Geometry;
    using BoundingBox = maperipy.BoundingBox;
    using Brejc.Geometry.Contours;
    using Brejc.DemLibrary.Isohypses;
    using Karta.DataSources.Contours;
    
    /// <summary>Contour line.</summary>
    [GeneratedCode("python", "1.0")]
    public class ContourLine: Geometry {

        readonly IContourLine nativeContourLine;
        readonly int _srid;
        private Attributes _attr = new AttributesDictionary();
        
        [MaperipyDocsIgnore]
        public ContourLine(IContourLine nativeContourLine, int srid) {
            this.nativeContourLine = nativeContourLine;
            this._srid = srid;
        }
        
        public Attributes attr {
            get {
                return _attr;
            }
        }
        
        public BoundingBox bounding_box {
            get {
                return new BoundingBox(_srid, nativeContourLine.Bounds);
            }
        }
        
        public string geom_type {
            get {
                return "ContourLine";
            }
        }
        
        public int srid {
            get {
                return _srid;
            }
        }
        
        public IContourLine NativeContourLine {
            get {
                return this.nativeContourLine;
            }
        }
    }
    
    /// <summary>Collection of contours. Use it from Python elevation source to provide contours to contours-based contour elevation algorithm.</summary>
    [GeneratedCode("python", "1.0")]
    public class Contours: Geometry {

        readonly IContoursSet nativeContours;
        private int _srid;
        private Attributes _attr = new AttributesDictionary();

        
        /// <summary>Construct contours collection.</summary>
        /// <param name="srid">integer denoting SRID of the contours.</param>
        public Contours(int srid) {
            nativeContours = new ContoursSet(srid);
            this._srid = srid;
        }
        
        public Attributes attr {
            get {
                return _attr;
            }
        }
        
        public BoundingBox bounding_box {
            get {
                return new BoundingBox(this.nativeContours.BoundingBox);
            }
        }
        
        public string geom_type {
            get {
                return "Contours";
            }
        }
        
        public int srid {
            get {
                return _srid;
            }
        }

        public IEnumerable<ContoursElevationLayer> elevations {
            get {
                return nativeContours.EnumerateElevations().Select(x => { return new ContoursElevationLayer(x, this.srid); } );
            }
        }

        public IContoursSet NativeContours {
            get {
                return this.nativeContours;
            }
        }

        public void add_contour(double elevation, IEnumerable<Point> points) {
            nativeContours.AddContour(new ContourLineAsPolyline(elevation, points.ToPointsD2List()));
        }
        
        public static Contours from_shapefile(Shapefile shapefile, double elevation_interval) {
            return new Contours(ContoursAsShapefileDataSource.ExtractContoursFromShapefile(shapefile.ToShapefileFile(), elevation_interval));
        }
        
        public Shapefile to_shapefile() {
            return new Shapefile(ContoursAsShapefileDataSource.ConstructShapefileFromContours(nativeContours));
        }

        internal Contours(IContoursSet nativeContours) {
            this.nativeContours = nativeContours;
            this._srid = nativeContours.Srid;
        }
    }
    
    /// <summary>Collection of contours belonging to one elevation.</summary>
    [GeneratedCode("python", "1.0")]
    public class ContoursElevationLayer {
        private readonly IContoursForElevation nativeLayer;
        private readonly int srid;

        [MaperipyDocsIgnore]        
        public ContoursElevationLayer(IContoursForElevation nativeLayer, int srid) {
            this.nativeLayer = nativeLayer;
            this.srid = srid;
        }

        public IEnumerable<ContourLine> contour_lines {
            get {
                return nativeLayer.EnumerateLines().Select(line => { return new ContourLine(line, this.srid); });
            }
        }
        
        public double elevation {
            get {
                return nativeLayer.Elevation;
            }
        }
    }
}
