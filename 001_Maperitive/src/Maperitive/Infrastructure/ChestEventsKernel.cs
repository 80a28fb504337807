// A Windsor kernel that raises its component events for what the chest creates and destroys, so that the
// Windsor facilities (ComponentCountingFacility for dump-entrails) see the components of the program's chest.
using Castle.Core;
using Castle.MicroKernel;
using Castle.Windsor;
using Castle.Windsor.Installer;
using TreasureChest;

namespace Maperitive.Infrastructure
{
    public class ChestEventsKernel : DefaultKernel
    {
        public ChestEventsKernel(Chest chest)
        {
            // Each event gets a new ComponentModel holding only the implementation type. Handlers
            // therefore see no service, name or lifestyle for components of the chest.
            chest.ComponentCreated += (type, instance) => this.RaiseComponentCreated(new ComponentModel { Implementation = type }, instance);
            chest.ComponentDestroyed += (type, instance) => this.RaiseComponentDestroyed(new ComponentModel { Implementation = type }, instance);
        }

        public static IWindsorContainer CreateCountingContainer(IChestMaster chest)
        {
            // The cast throws InvalidCastException for any IChestMaster that is not a Chest.
            return new WindsorContainer(new ChestEventsKernel((Chest)chest), new DefaultComponentInstaller()).AddFacility<ComponentCountingFacility>();
        }
    }
}
