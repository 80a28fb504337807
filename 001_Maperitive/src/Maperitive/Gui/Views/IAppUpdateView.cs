/*
 * View that shows a titled message with buttons, passes an int for the clicked button to a
 * callback, and raises Hiding.
 */
using System;

using Deska.Mvp;

namespace Maperitive.Gui.Views
{
    public interface IAppUpdateView : IView
    {
        event EventHandler Hiding;

        void Build();

        void Show(string title, string content, Action<int> onButtonClickedAction, params string[] buttons);

        void HideView();
    }
}
