/*
 * Supplies the elevation coloring that the base relief image command uses to produce a hypsometric
 * tint. GetReliefPixelShader builds an ElevationColorScale either from the user's ramps text,
 * parsed by the public static ParseColorRamps, or from a built-in set of marks. It then wraps that
 * scale in ElevationColoring. Format errors from parsing are rethrown as CommandParsingException
 * with the same message.
 */
using System;
using System.Globalization;
using Brejc.Common.Commands;
using Brejc.DemLibrary;
using Brejc.DemLibrary.Shading;
using Brejc.Geometry;
using Karta;
using Karta.MapControlling;
using Karta.RenderingRules;
using Maperitive.Processing;
using Maperitive.Processing.Tasks;

namespace Maperitive.Commands
{
    [UserCommand(Alias = GenerateHypsometricTintingCommand.CommandAlias, Description = "generates hypsometric tinting image for the current map view", HelpLink = "GenerateHypsometric")]
    public class GenerateHypsometricTintingCommand : GenerateReliefImageCommandBase
    {
        public const string CommandAlias = "generate-hypsometric";
        private double? coloringIntensity;
        private string colorRampsDef;

        public GenerateHypsometricTintingCommand(IMainMapContext mainMapContext, IDemSourcesRegistry demSourcesRegistry, ITaskFactory taskFactory, ITaskSensitiveExecutorFactory taskExecutorFactory)
            : base(mainMapContext, demSourcesRegistry, taskFactory, taskExecutorFactory)
        {
        }

        public double? ColoringIntensity
        {
            get
            {
                return this.coloringIntensity;
            }
            set
            {
                this.coloringIntensity = value;
            }
        }

        [UserCommandArgument(Name = "ramps", Description = "color ramps definition", Optional = true)]
        public string ColorRampsDef
        {
            get { return this.colorRampsDef; }
            set { this.colorRampsDef = value; }
        }

        /// <summary>
        /// Expects "elevation:color" entries separated by ";", with at least two entries. For
        /// example, "-10:a;500:b" gives two marks, "500:a" alone throws, and a trailing ";" adds an
        /// empty entry that fails the two-part check. Elevations must parse as invariant-culture
        /// integers within the short range, so 40000 is rejected. Colors must parse in standard
        /// mode.
        /// </summary>
        public static ElevationColorScale ParseColorRamps(string definition)
        {
            if (definition == null)
            {
                throw new ArgumentNullException("definition");
            }
            ElevationColorScale scale = new ElevationColorScale();
            string[] rampDefs = definition.Split(new char[] { ';' });
            if (rampDefs.Length < 2)
            {
                throw new FormatException("Invalid color ramps definition: not enough ramps specified");
            }
            foreach (string rampDef in rampDefs)
            {
                string[] parts = rampDef.Split(new char[] { ':' });
                if (parts.Length != 2)
                {
                    throw new FormatException("Invalid color ramps definition");
                }
                if (!short.TryParse(parts[0], NumberStyles.Integer, CultureInfo.InvariantCulture, out short elevation))
                {
                    throw new FormatException("Invalid color ramps definition: invalid elevation");
                }
                // Whitespace around the color is trimmed, so an entry such as "5: " counts as
                // having no color.
                string colorString = parts[1].Trim();
                if (colorString.Length == 0)
                {
                    throw new FormatException("Invalid color ramps definition: color was not specified");
                }
                var color = ParsedColor.Parse(colorString);
                if (color.ResultMode != ParsedColorResultMode.Standard)
                {
                    throw new FormatException("Invalid color ramps definition: invalid color");
                }
                scale.AddMark(new ElevationColorScaleMark(elevation, color.Argb));
            }
            return scale;
        }

        protected override IReliefPixelShader GetReliefPixelShader()
        {
            ElevationColorScale scale;
            if (this.colorRampsDef != null)
            {
                scale = this.ParseColorRamps();
            }
            else // Default style
            {
                scale = new ElevationColorScale();
                // The default marks run from short.MinValue up to 3500. The mark at exactly 0 has
                // an alpha of 0, while -1 and 1 carry the same opaque color.
                scale.AddMark(new ElevationColorScaleMark(short.MinValue, GisColor.FromRgb(224, 240, 254)));
                scale.AddMark(new ElevationColorScaleMark(-1, GisColor.FromRgb(142, 212, 142)));
                scale.AddMark(new ElevationColorScaleMark(0, GisColor.FromArgb(0, 142, 212, 142)));
                scale.AddMark(new ElevationColorScaleMark(1, GisColor.FromRgb(142, 212, 142)));
                scale.AddMark(new ElevationColorScaleMark(700, GisColor.FromRgb(245, 250, 196)));
                scale.AddMark(new ElevationColorScaleMark(1500, GisColor.FromRgb(217, 215, 189)));
                scale.AddMark(new ElevationColorScaleMark(2500, GisColor.FromRgb(242, 235, 210)));
                scale.AddMark(new ElevationColorScaleMark(3500, GisColor.FromRgb(255, 255, 255)));
            }
            return new ElevationColoring(scale);
        }

        /// <summary>
        /// Instance wrapper around the static parser that turns FormatException into
        /// CommandParsingException, keeping the message.
        /// </summary>
        private ElevationColorScale ParseColorRamps()
        {
            try
            {
                return ParseColorRamps(colorRampsDef);
            }
            catch (FormatException ex)
            {
                throw new CommandParsingException(ex.Message);
            }
        }

        /// <summary>
        /// Adds nothing to the task.
        /// </summary>
        protected override void FillTaskSpecificParameters(GenerateReliefImageTask task)
        {
        }
    }
}
