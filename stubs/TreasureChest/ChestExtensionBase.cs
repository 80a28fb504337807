// Stand-in for the missing TreasureChest container: the base of the extensions that fill the chest.
namespace TreasureChest
{
    public abstract class ChestExtensionBase
    {
        private IChestMaster chest;

        protected IChestMaster Chest
        {
            get { return this.chest; }
        }

        public virtual void Initialize(IChestMaster chest)
        {
            this.chest = chest;
        }
    }
}
