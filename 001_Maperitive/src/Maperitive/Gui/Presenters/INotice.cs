/*
 * Disposable notice that can be shown; base of the update and common notices.
 */
using Maperitive.Gui.Presenters.Notices;
using System;

namespace Maperitive.Gui.Presenters
{
	public interface INotice : IDisposable
	{
		void Show();
	}
}
