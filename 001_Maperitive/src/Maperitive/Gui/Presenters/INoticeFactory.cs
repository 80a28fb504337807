/*
 * Factory for the four notice kinds; only CreateCommonNotice takes an argument, the message text.
 * The aliases bind IInstallNewVersionNotice and INewAppVersionNotice to the AppUpdatePresenters
 * namespace even though the Notices namespace is also imported.
 */
using Brejc.Common.Misc;
using Maperitive.Gui.Presenters.AppUpdatePresenters;
using Maperitive.Gui.Presenters.Notices;
using IInstallNewVersionNotice = Maperitive.Gui.Presenters.AppUpdatePresenters.IInstallNewVersionNotice;
using INewAppVersionNotice = Maperitive.Gui.Presenters.AppUpdatePresenters.INewAppVersionNotice;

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
