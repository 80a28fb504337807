/*
 * Dialog presenter given the current version, the newer release and the reason the current one is
 * obsolete.
 */
using Deska.Mvp;
using Maperitive.Updating;

namespace Maperitive.Gui.Presenters
{
    public interface IMandatoryUpdateDialogPresenter : IDialogPresenter
    {
        void SetUpdateInfo(System.Version currentVersion, AppReleaseInfo newVersion, string obsoletenessReason);
    }
}
