// Stand-in for the missing Karta renderer: SVG conversion of a recorded map painting, for Inkscape or Illustrator.
using System.Collections.Generic;
using Brejc.Common.Misc;
using Karta.Painting.DocPainting;
using Karta.Painting.Svg.SvgDom;

namespace Karta.Painting.Svg
{
    public enum SvgCompatibilityMode
    {
        Illustrator,
        Inkscape,
    }

    public enum SvgIllustratorRenderingScalingMode
    {
        None,
        AutoScale,
    }

    public class SvgGeneratorSettings
    {
        public SvgGeneratorSettings()
        {
            this.RenderingScale = 1;
        }

        public bool MakeExternalImageReferencesLocal { get; set; }

        public string ExternalImagesDestinationDir { get; set; }

        public bool UsePrecisionTypography { get; set; }

        public float RenderingScale { get; set; }
    }

    public interface ISvgConverter
    {
        ISvgDocument ConvertToSvg(MapPaintDocument document, SvgGeneratorSettings settings);

        IEnumerable<KeyValuePair<string, string>> ListExternalImagesUsed();
    }

    public interface ISvgConvertersFactory : IFactory
    {
        ISvgConverter CreateSvgConverterForInkscape();

        ISvgConverter CreateSvgConverterForIllustrator(SvgIllustratorRenderingScalingMode scalingMode);
    }
}
