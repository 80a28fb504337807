/*
 * Creates a fresh AppDiagnostics over a new ApplicationInfo on every call, and Destroy does
 * nothing with the component.
 */
using Brejc.Common.FileSystem;

namespace Maperitive.Services
{
    public class DumbAppDiagnosticsFactory : IAppDiagnosticsFactory
    {
        public IAppDiagnostics CreateAppDiagnostics()
        {
            return new AppDiagnostics(new ApplicationInfo());
        }

        public void Destroy(object component)
        {
        }
    }
}
