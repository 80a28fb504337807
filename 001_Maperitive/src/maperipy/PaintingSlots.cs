using System.CodeDom.Compiler;

namespace maperipy
{
    [GeneratedCode("python", @"1.0")]
    public class PaintingSlots
    {

        private readonly Karta.IMapPaintingSlotsRegistry wrappedRegistry;

        internal PaintingSlots(Karta.IMapPaintingSlotsRegistry wrappedRegistry)
        {
            this.wrappedRegistry = wrappedRegistry;
        }

        public void add_slot(Symbol symbol, int paintingCycle, int layer, bool preparation_phase)
        {
            Internal.PythonPaintableMapElement paintableSymbol = new Internal.PythonPaintableMapElement(symbol);
            wrappedRegistry.RegisterSlot(symbol.name, paintableSymbol, paintingCycle, layer, preparation_phase, symbol.order_id);
        }

        public void add_slot(Symbol symbol, int paintingCycle, int layer, bool preparation_phase, int order_id)
        {
            Internal.PythonPaintableMapElement paintableSymbol = new Internal.PythonPaintableMapElement(symbol);
            wrappedRegistry.RegisterSlot(symbol.name, paintableSymbol, paintingCycle, layer, preparation_phase, order_id);
        }
        
    }
}
