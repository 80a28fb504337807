// Stand-in for the missing Karta renderer: writes an SVG document as XML text (.svg) or gzipped (.svgz).
using System.IO;
using System.IO.Compression;
using Brejc.Common.FileSystem;
using Karta.Painting.Svg.SvgDom;

namespace Karta.Painting.Svg.SvgXml
{
    public interface ISvgWriter
    {
        void Write(ISvgDocument document, string fileName, bool compressed);
    }

    public class SvgXmlWriter : ISvgWriter
    {
        private readonly IFileSystem fileSystem;

        public SvgXmlWriter(SvgCompatibilityMode compatibilityMode, IFileSystem fileSystem)
        {
            this.fileSystem = fileSystem;
        }

        public void Write(ISvgDocument document, string fileName, bool compressed)
        {
            using (Stream file = this.fileSystem.OpenFileToWrite(fileName))
            {
                if (compressed)
                {
                    using (GZipStream zip = new GZipStream(file, CompressionMode.Compress))
                    {
                        document.Xml.Save(zip);
                    }
                }
                else
                {
                    document.Xml.Save(file);
                }
            }
        }
    }
}
