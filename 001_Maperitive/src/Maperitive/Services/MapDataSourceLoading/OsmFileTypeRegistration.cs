/*
 * Describes OSM data files for file type lists. A single description covers .osm, .osm.bz2 and
 * .pbf. This class only registers the type; loading is done elsewhere.
 */
namespace Maperitive.Services.MapDataSourceLoading
{
    using System.Collections.Generic;

    public class OsmFileTypeRegistration : IMapDataSourceFileTypeRegistration
    {
        private string[] fileExtensions;

        public OsmFileTypeRegistration()
        {
            // Extensions are given without a leading dot, in upper case, like the other
            // registrations.
            this.fileExtensions = new string[]
            {
                "OSM",
                "OSM.BZ2",
                "PBF"
            };
        }

        public string FileTypeDescriptionPlural
        {
            get { return "OSM files (*.osm, *.osm.bz2, *.pbf)"; }
        }

        public IList<string> FileTypeExtensions
        {
            get { return this.fileExtensions; }
        }
    }
}
