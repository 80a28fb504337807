// The view of the progress dialog (a label and a Cancel button).
using System;
using Deska.Mvp;

namespace Maperitive.Gui.Views
{
    /// <summary>
    /// The label text is changed only through SetProgressText.
    /// </summary>
    public interface IProgressDialog : IView
    {
        event EventHandler Shown;

        event EventHandler CancelButtonClicked;

        void SetProgressText(string text);
    }
}
