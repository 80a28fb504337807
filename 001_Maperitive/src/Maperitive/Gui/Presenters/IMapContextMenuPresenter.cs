// The presenter of the map's right-click menu.
namespace Maperitive.Gui.Presenters
{
    public interface IMapContextMenuPresenter
    {
    }
}
