using Brejc.Common.Misc;
using Maperitive.Gui.Presenters.AppUpdatePresenters;
using Maperitive.Gui.Presenters.Notices;

namespace Maperitive.Gui.Presenters
{
	public interface INoticeFactory : IFactory
	{
		ICommonNotice CreateCommonNotice(string message);

		IIntroNotice CreateIntroNotice();

		INewAppVersionNotice CreateNewAppVersionNotice();

		IInstallNewVersionNotice CreateInstallNewVersionNotice();
	}
}
