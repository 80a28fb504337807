/*
 * Document view exposing the menu strip that holds the application menu.
 */
using Deska.Mvp;
using Deska.Texo;

namespace Maperitive.Gui.Views
{
    public interface IApplicationMenuView : IDocumentView
    {
        ITexoMenuStrip MenuStrip { get; }
    }
}
