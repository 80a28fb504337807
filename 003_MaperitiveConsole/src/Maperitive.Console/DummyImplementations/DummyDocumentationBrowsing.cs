using Maperitive.Services;

namespace Maperitive.Console.DummyImplementations
{
    /// <summary>
    /// The console never opens documentation pages; requests are ignored.
    /// </summary>
    public class DummyDocumentationBrowsing : IDocumentationBrowsing
    {
        public void OpenDocPage(string pageUrl, bool forceVisible)
        {
        }
    }
}
