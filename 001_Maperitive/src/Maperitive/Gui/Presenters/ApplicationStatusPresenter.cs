/*
 * Presenter for the application status view that adds nothing to the screen presenter base.
 */
using Deska.Mvp;
using Maperitive.Gui.Views;

namespace Maperitive.Gui.Presenters
{
    public class ApplicationStatusPresenter : ScreenPresenterBase<IApplicationStatusView>
    {
        public ApplicationStatusPresenter(IApplicationStatusView view)
            : base(view)
        {
        }
    }
}
