// The console keeps no recent-scripts menu.
using Maperitive.Scripting;

namespace Maperitive.Console.DummyImplementations
{
    public class DummyRecentScriptsHistory : IRecentScriptsHistory
    {
        public void Record(string item)
        {
        }
    }
}
