// Stand-in for the missing TreasureChest container: the diagnostics logger handed to the chest.
namespace TreasureChest.Logging
{
    public interface ILogger
    {
    }

    public class NullLogger : ILogger
    {
    }
}
