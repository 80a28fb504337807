namespace Maperitive.Services.MapDataSourceLoading
{
    using System;
    using Brejc.Common.Tasks;
    using Karta;

    /// <summary>
    /// Loads .shp vector graphics files.
    /// </summary>
    /// <remarks>
    /// Planned for future releases.
    /// </remarks>
    public partial class ShapefileLoader : IMapDataSourceFileLoader
    {

        #region IMapDataSourceFileLoader Members

        public bool CanHandleFile(string fileName)
        {
            // GetExtension yields only the last extension, so "roads.SHP" matches but
            // "roads.shp.zip" does not.
            return System.IO.Path.GetExtension(fileName).ToLowerInvariant() == ".shp";
        }

        #endregion
    }
}
