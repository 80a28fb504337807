// Remembers the scripts the user ran (the File > Recent Scripts menu).
namespace Maperitive.Scripting
{
    /// <summary>
    /// Records each script the user runs so it can be offered again.
    /// </summary>
    public interface IRecentScriptsHistory
    {
        void Record(string item);
    }
}
