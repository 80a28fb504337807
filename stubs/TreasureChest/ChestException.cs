// Stand-in for the missing TreasureChest container: thrown when a service cannot be found or built.
using System;

namespace TreasureChest
{
    public class ChestException : Exception
    {
        public ChestException(string message)
            : base(message)
        {
        }

        public ChestException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
