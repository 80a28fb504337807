/*
 * Factory contract whose single method creates a ZoomBoundsCommand.
 */
using Brejc.Common.Misc;

namespace Maperitive.Commands
{
    public interface ICommandFactory : IFactory
    {
        ZoomBoundsCommand CreateZoomBoundsCommand();
    }
}
