/*
 * Three default file kinds when opening sources: OSM, image and GPX files.
 */
namespace Maperitive.Commands
{
    public enum OpenSourcesDefaultFileType
    {
        OsmFile,
        ImageFile,
        GpxFile
    }
}
