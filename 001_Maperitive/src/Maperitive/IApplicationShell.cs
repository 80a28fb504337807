/*
 * Application entry contract: Run returns an int result and ConsoleMode reports the mode.
 */
namespace Maperitive
{
    public interface IApplicationShell
    {
        bool ConsoleMode { get; }

        int Run();
    }
}
