/*
 * Collects every file type registration given at construction and sorts them once, ignoring case,
 * by their plural description. ListTypes then returns them in that alphabetical order.
 */
namespace Maperitive.Services.MapDataSourceLoading
{
    using System.Collections.Generic;

    public class MapDataSourceFileTypesRegistry : IMapDataSourceFileTypesRegistry
    {
        private List<IMapDataSourceFileTypeRegistration> registrations = new List<IMapDataSourceFileTypeRegistration>();

        public MapDataSourceFileTypesRegistry(IEnumerable<IMapDataSourceFileTypeRegistration> registrations)
        {
            this.registrations.AddRange(registrations);
            this.registrations.Sort((a, b) => string.Compare(
                a.FileTypeDescriptionPlural,
                b.FileTypeDescriptionPlural,
                System.StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Returns the internal list itself, so any change a caller makes shows up in later calls.
        /// </summary>
        public IList<IMapDataSourceFileTypeRegistration> ListTypes()
        {
            return this.registrations;
        }
    }
}
