// Stand-in for the missing Karta renderer: the SVG document object model (an XML tree).
using System.Xml.Linq;

namespace Karta.Painting.Svg.SvgDom
{
    public interface ISvgDocument
    {
        XDocument Xml { get; }
    }

    public class SvgDocument : ISvgDocument
    {
        public static readonly XNamespace SvgNamespace = "http://www.w3.org/2000/svg";

        private readonly XDocument xml;

        public SvgDocument(XElement root)
        {
            this.xml = new XDocument(new XDeclaration("1.0", "utf-8", "no"), root);
        }

        public XDocument Xml
        {
            get { return this.xml; }
        }
    }
}
