// The file types Maperitive can open as map sources (for the open-sources dialog filters).
using System.Collections.Generic;

namespace Maperitive.Services.MapDataSourceLoading
{
    public interface IMapDataSourceFileTypeRegistration
    {
        string FileTypeDescriptionPlural { get; }

        /// <summary>
        /// Extensions are listed without the leading dot, in any case, e.g. "contours" or "PNG".
        /// </summary>
        IList<string> FileTypeExtensions { get; }
    }

    public interface IMapDataSourceFileTypesRegistry
    {
        IList<IMapDataSourceFileTypeRegistration> ListTypes();
    }
}
