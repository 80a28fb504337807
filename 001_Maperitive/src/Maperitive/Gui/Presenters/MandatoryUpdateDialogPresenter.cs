/*
 * Presents the mandatory-update dialog under the id "MandatoryUpdate" and passes the current
 * version, the new release and the reason for obsolescence straight to the view.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Deska.Mvp;
using Maperitive.Gui.Views;
using Maperitive.Updating;

namespace Maperitive.Gui.Presenters
{
    [SuppressMessage("Microsoft.Design", "CA1063:ImplementIDisposableCorrectly")]
    public class MandatoryUpdateDialogPresenter : DialogPresenterBase<IMandatoryUpdateDialog>, IMandatoryUpdateDialogPresenter
    {
        public MandatoryUpdateDialogPresenter(IMandatoryUpdateDialog view)
            : base(view)
        {
        }

        /// <summary>
        /// The identifier the dialog base uses for this dialog.
        /// </summary>
        protected override string DialogId { get { return "MandatoryUpdate"; } }

        #region IMandatoryUpdateDialogPresenter Members
        /// <summary>
        /// Performs no processing of its own; the view decides how the three values are displayed.
        /// </summary>
        public void SetUpdateInfo(Version currentVersion, AppReleaseInfo newVersion, string obsoletenessReason)
        {
            this.View.SetUpdateInfo(currentVersion, newVersion, obsoletenessReason);
        }
        #endregion
    }
}
