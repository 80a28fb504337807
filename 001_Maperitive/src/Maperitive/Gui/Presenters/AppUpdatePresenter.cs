/*
 * Wraps an IAppUpdateView as a screen presenter and has the view build itself while the presenter
 * is constructed.
 */
using Deska.Mvp;
using Maperitive.Gui.Views;

namespace Maperitive.Gui.Presenters
{
    public class AppUpdatePresenter : ScreenPresenterBase<IAppUpdateView>
    {
        public AppUpdatePresenter(IAppUpdateView view)
            : base(view)
        {
            view.Build();
        }
    }
}
