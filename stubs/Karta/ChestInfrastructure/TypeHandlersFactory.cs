// Stand-in for the missing Karta map engine: creates the type handlers that the GUI registers automatically.
using System;
using Brejc.Common.Props;
using TreasureChest;

namespace Karta.ChestInfrastructure
{
    public class TypeHandlersFactory : ITypeHandlersFactory
    {
        public ITypeHandler CreateTypeHandler(Type handlerType)
        {
            try
            {
                return (ITypeHandler)Activator.CreateInstance(handlerType);
            }
            catch (MissingMethodException ex)
            {
                throw new ChestException("Cannot create the type handler " + handlerType.FullName, ex);
            }
        }

        public void Destroy(object component)
        {
        }
    }
}
