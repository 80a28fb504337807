/*
 * Notice whose displayed message text is set through SetMessage.
 */
using Maperitive.Gui.Views.Notices;

namespace Maperitive.Gui.Presenters.Notices
{
	public interface ICommonNotice : INotice
	{
		void SetMessage(string value);
	}
}
