// Stand-in for the missing Brejc.MapProjections library: the map projection system, its navigator, observer and printing bounds.
using System;
using System.Collections.Generic;
using Brejc.Cartography;
using Brejc.Cartography.Printing;
using Brejc.Common.Tasks;
using Brejc.Geometry;

namespace Brejc.MapProjections
{
    // Projects the map onto the viewport: map coordinates (the map's SRID, WGS84 lon/lat) to view coordinates (logical pixels).
    // MapSrid is the projected SRS (3857); points given to and returned by Project/Unproject are lon/lat, not MapSrid coordinates.
    public interface IMapProjectionSystem
    {
        event EventHandler MapProjectionParametersChanged;

        int MapSrid { get; }

        IMapViewport Viewport { get; }

        IMapObserver Observer { get; }

        IMapNavigator CreateNavigator();

        IPrintingBounds CreatePrintingBounds();

        IMapProjection GetProjectionForSrid(int srid);

        PointF2 Project(IPointD2 point);

        IPointF2List Project(IPointD2List points);

        PointD2 Unproject(IPointF2 viewPoint);

        IGeometryBounds GetMapClippingBounds();

        IList<MapProjectionParameter> FetchProjectionParameters(IMapObserver observer);

        IList<MapProjectionParameter> FetchProjectionParametersForViewPoint(IMapObserver observer, IPointF2 viewPoint);
    }

    // Projects points of one SRID onto the view.
    public interface IMapProjection
    {
        int Srid { get; }

        PointF2 Project(IPointD2 point);

        IPointF2List Project(IPointD2List points);

        IPointF2List Project(IPointD2List points, double tolerance);

        bool IsHidden(Bounds2 bounds);
    }

    public interface IMapNavigator
    {
        double ZoomFactor { get; }

        void CenterMapOnPoint(IPointD2 point);

        void CenterMapOnPoint(IPointD2 point, double zoomFactor);

        void SetZoom(double zoomFactor);

        void ZoomBy(double factor);

        void ZoomToArea(Bounds2 area, float inflateFactor);

        void MoveByScreen(double? screenFractionX, double? screenFractionY);

        double GetMapScale(double ppi);

        void SetMapScale(double mapScale, double ppi);
    }

    public interface IMapObserver
    {
        T GetParameter<T>(int parameterIndex);

        double GetZoom();
    }

    public interface IPrintingBounds
    {
        PrintingBoundsDefinitionMode DefinitionMode { get; }

        Paper Paper { get; }

        void SetPrintingBoundsUsingViewBounds(float minX, float minY, float maxX, float maxY);

        void SetBoundsUsingRectangularGeometryBounds(RectangularGeometryBounds bounds);

        void SetPaperAndMapScale(Paper paper, double mapScale, PointD2 mapCenter);

        void ChangePaper(Paper paper);

        string ToBoundsDefinition();

        PrintingProjectionData ConstructPrintingProjection(int? bitmapWidth, int? bitmapHeight, double? zoomFactor, double? mapScale, float renderingScale);

        bool BreakIntoPages(
            ITaskExecutionContext context,
            Paper pagePaper,
            double mapScale,
            double overlapFactor,
            Func<int, int, bool> pageBreaksFilter,
            Action<int, int, IPrintingBounds> pageAction);
    }

    public class MapProjectionParameter
    {
        private readonly string displayFormat;

        public MapProjectionParameter(string parameterName, string parameterAbbreviation, double value, string displayFormat)
        {
            this.ParameterName = parameterName;
            this.ParameterAbbreviation = parameterAbbreviation;
            this.Value = value;
            this.displayFormat = displayFormat;
        }

        public string ParameterName { get; private set; }

        public string ParameterAbbreviation { get; private set; }

        public double Value { get; private set; }

        public string ExactValueAsString
        {
            get { return this.Value.ToString("0.#########", System.Globalization.CultureInfo.InvariantCulture); }
        }

        public string DisplayValueAsString
        {
            get { return this.Value.ToString(this.displayFormat, System.Globalization.CultureInfo.InvariantCulture); }
        }
    }
}
