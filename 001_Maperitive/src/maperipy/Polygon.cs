using System.Collections.Generic;
using System.CodeDom.Compiler;

namespace maperipy
{
    using IronPython.Runtime;
    [GeneratedCode("python", @"1.0")]
    public class Polygon : Geometry
    {

        private LinearRing _exterior;

        private List<LinearRing> _interiors = new List<LinearRing>();

        private Attributes _attr = new AttributesDictionary();


        public Polygon()
        {
        }


        public Polygon(Attributes attributes)
        {
            _attr = attributes;
        }


        public Polygon(IEnumerable<PythonTuple> exterior)
        {
            _exterior = LinearRing.from_coords(exterior);
        }


        public Polygon(IEnumerable<PythonTuple> exterior, params IEnumerable<PythonTuple>[] interiors)
        {
            _exterior = LinearRing.from_coords(exterior);
            foreach (IEnumerable<PythonTuple> interior in interiors)
            {
                _interiors.Add(LinearRing.from_coords(interior));
            }
        }


        public Polygon(LinearRing exterior)
        {
            this.exterior = exterior;
        }


        public Polygon(LinearRing exterior, IEnumerable<LinearRing> interiors)
        {
            this.exterior = exterior;
            _interiors.AddRange(interiors);
        }


        public Attributes attr
        {
            get
            {
                return _attr;
            }
        }


        public BoundingBox bounding_box
        {
            get
            {
                return exterior.bounding_box;
            }
        }


        public LinearRing exterior
        {
            get
            {
                return _exterior;
            }
            set
            {
                _exterior = value;
			}
        }


        public IList<LinearRing> interiors
        {
            get
            {
                return _interiors;
			}
        }

        public string geom_type
        {


            get
            {
                return "Polygon";
			}
        }

        public int srid
        {


            get
            {
                return 0;
			}
        }
    }
}
