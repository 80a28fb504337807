// Stand-in for the missing Brejc.DemLibrary library: relief pixel shaders (hillshading methods and elevation colouring).
using System;
using System.Collections.Generic;
using System.Linq;
using Brejc.DemLibrary.Algorithms.Hillshading;
using Brejc.Geometry;

namespace Brejc.DemLibrary.Shading
{
    public interface IReliefPixelShader
    {
    }

    public interface IShadingMethod : IReliefPixelShader
    {
        /// <summary>
        /// Calculates the amount of shade (0 = fully lit, 1 = full shade) of a terrain point.
        /// </summary>
        /// <param name="slope">The slope in radians (0 = flat).</param>
        /// <param name="aspect">The downslope direction in radians, clockwise from north.</param>
        double CalculateShade(double slope, double aspect, ShadingParameters parameters);
    }

    /// <summary>
    /// The standard hillshade: the cosine of the angle between the sun and the terrain normal.
    /// </summary>
    public class StandardShadingMethod : IShadingMethod
    {
        public double CalculateShade(double slope, double aspect, ShadingParameters parameters)
        {
            double zenith = (90 - parameters.SunAltitude) * Math.PI / 180;
            double azimuth = parameters.SunAzimuth * Math.PI / 180;
            double illumination = (Math.Cos(zenith) * Math.Cos(slope)) + (Math.Sin(zenith) * Math.Sin(slope) * Math.Cos(azimuth - aspect));
            double flat = Math.Cos(zenith);
            return Math.Max(0, Math.Min(1, (flat - illumination) / flat));
        }
    }

    /// <summary>
    /// Slope shading: the steeper, the darker, regardless of the sun.
    /// </summary>
    public class SlopeShadingMethod : IShadingMethod
    {
        public double CalculateShade(double slope, double aspect, ShadingParameters parameters)
        {
            return Math.Min(1, slope / (Math.PI / 4));
        }
    }

    /// <summary>
    /// A plain mix of the standard hillshade (weight 2/3) and slope shading (weight 1/3).
    /// </summary>
    public class BrireraShadingMethod : IShadingMethod
    {
        private readonly StandardShadingMethod standard = new StandardShadingMethod();
        private readonly SlopeShadingMethod slopeShading = new SlopeShadingMethod();

        public double CalculateShade(double slope, double aspect, ShadingParameters parameters)
        {
            return ((2 * this.standard.CalculateShade(slope, aspect, parameters)) + this.slopeShading.CalculateShade(slope, aspect, parameters)) / 3;
        }
    }

    public interface IElevationColoringMethod : IReliefPixelShader
    {
        int GetColorArgb(double elevation);
    }

    public class ElevationColorScaleMark
    {
        public ElevationColorScaleMark(short elevation, GisColor color)
            : this(elevation, color.Argb)
        {
        }

        public ElevationColorScaleMark(short elevation, int argb)
        {
            this.Elevation = elevation;
            this.Color = new GisColor(argb);
        }

        public short Elevation { get; private set; }

        public GisColor Color { get; private set; }
    }

    public class ElevationColorScale
    {
        private readonly List<ElevationColorScaleMark> marks = new List<ElevationColorScaleMark>();

        public IList<ElevationColorScaleMark> Marks
        {
            get { return this.marks; }
        }

        public void AddMark(ElevationColorScaleMark mark)
        {
            this.marks.Add(mark);
            this.marks.Sort((a, b) => a.Elevation.CompareTo(b.Elevation));
        }

        /// <summary>
        /// Interpolates the colour linearly between the marks around the elevation.
        /// </summary>
        public GisColor GetColor(double elevation)
        {
            if (elevation <= this.marks[0].Elevation)
            {
                return this.marks[0].Color;
            }

            for (int i = 1; i < this.marks.Count; i++)
            {
                if (elevation <= this.marks[i].Elevation)
                {
                    ElevationColorScaleMark a = this.marks[i - 1];
                    ElevationColorScaleMark b = this.marks[i];
                    double t = (elevation - a.Elevation) / (b.Elevation - a.Elevation);
                    Func<byte, byte, int> mix = (x, y) => (int)Math.Round(x + ((y - x) * t));
                    return GisColor.FromArgb(mix(a.Color.A, b.Color.A), mix(a.Color.R, b.Color.R), mix(a.Color.G, b.Color.G), mix(a.Color.B, b.Color.B));
                }
            }

            return this.marks.Last().Color;
        }
    }

    public class ElevationColoring : IElevationColoringMethod
    {
        private readonly ElevationColorScale scale;

        public ElevationColoring(ElevationColorScale scale)
        {
            this.scale = scale;
        }

        public ElevationColorScale Scale
        {
            get { return this.scale; }
        }

        public int GetColorArgb(double elevation)
        {
            return this.scale.GetColor(elevation).Argb;
        }
    }
}
